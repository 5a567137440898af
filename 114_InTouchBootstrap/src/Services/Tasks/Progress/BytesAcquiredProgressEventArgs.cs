/*
 * Progress arguments that count received bytes against the total expected, placed in an optional
 * window of the overall percentage.
 */
namespace InTouch.Bootstrap.Services.Tasks.Progress;

public class BytesAcquiredProgressEventArgs : ProgressEventArgs
{
    public BytesAcquiredProgressEventArgs(long bytesReceived, long totalBytesToReceive, int progressWindowStartPercentage = 0, int progressWindowPercentage = 100)
        : base(ProgressType.BytesReceived, bytesReceived, totalBytesToReceive, progressWindowStartPercentage, progressWindowPercentage)
    { }
}
