/*
 * An execution task that does no work of its own: it reports a short run of simulated progress and
 * then succeeds.
 */
using System;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    public class AlreadyInstalledTask : SetupTask, IExecutionTask
    {
        public AlreadyInstalledTask(string taskName, ILogger logger, ICancellationSource cancellationSource) :
            base(taskName, logger, cancellationSource, false)
        {
        }

        /// <summary>
        /// There is nothing to interrupt, because DoWork checks cancellation only once, before its
        /// loop starts.
        /// </summary>
        protected override void AbortWork()
        {
        }

        public override (TaskResult, string[]) DoWork()
        {
            // A task that is already canceled returns at once and raises no progress events.
            if (CancellationSource.IsCanceled)
                return (TaskResult.Canceled, new string[0]);

            var progress = 0;
            var delay = TimeSpan.FromMilliseconds(100);
            // The pre-increment ends the loop when progress reaches 10, so it runs nine steps of
            // 100 ms each. These report 100 through 900 out of 1000, and the run takes about 0.9
            // s.
            while (++progress < 10)
            {
                System.Threading.Tasks.Task.Delay(delay).Wait();
                RaiseTaskProgressed(new ProgressEventArgs(ProgressType.Percent, (long)(progress * delay.TotalMilliseconds), 1000, 0, 100));
            }

            return (TaskResult.Success, new string[0]);
        }
    }
}
