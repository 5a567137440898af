/*
 * Progress arguments that measure elapsed seconds against an expected number of seconds, inside an
 * optional overall percentage window.
 */
namespace InTouch.Bootstrap.Services.Tasks.Progress
{
    public class ExpectedTimeProgressEventArgs : ProgressEventArgs
    {
        public ExpectedTimeProgressEventArgs(long elapsedTimeInSeconds, long expectedTimeInSeconds, int progressWindowStartPercentage = 0, int progressWindowPercentage = 100)
            : base(ProgressType.TimeInSeconds, elapsedTimeInSeconds, expectedTimeInSeconds, progressWindowStartPercentage, progressWindowPercentage)
        { }
    }
}
