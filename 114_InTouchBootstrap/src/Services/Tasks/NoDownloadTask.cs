/*
 * Acquisition task for when nothing has to be downloaded. It reports a few timed progress steps
 * and then succeeds, and it has nothing to abort.
 */
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;
using System;

namespace InTouch.Bootstrap.Services.Tasks
{
    public class NoDownloadTask : SetupTask, IAcquisitionTask
    {
        public NoDownloadTask(string taskName, ILogger logger, ICancellationSource cancellationSource)
            : base(taskName, logger, cancellationSource)
        {
        }

        protected override void AbortWork()
        {
        }

        /// <summary>
        ///     No download needed and pretended to run for a while to look busy.
        /// </summary>
        /// <returns>Success</returns>
        public override (TaskResult, string[]) DoWork()
        {
            var seq = 0;
            var delay = TimeSpan.FromMilliseconds(1332/10.0);
            // ++seq < 5 runs four times. Each pass waits 133.2 ms and reports 133, 266, 399 and
            // 532 out of 666, because the cast to long truncates.
            while(++seq < 5)
            {
                Task.Delay(delay).Wait();
                RaiseTaskProgressed(new ProgressEventArgs(ProgressType.Percent, (long)(seq*delay.TotalMilliseconds), 666, 0, 100));
            }
            return (TaskResult.Success, Array.Empty<string>());
        }
    }
}
