/*
 * Specializes the generic task runner for acquisition tasks. It passes the start, progress and
 * completion callbacks and the logger straight to the base class and adds no behavior of its own.
 */
using System;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class AcquisitionRunner : TaskRunner<IAcquisitionTask>
    {
        public AcquisitionRunner(Action<IAcquisitionTask, TaskStartedEventArgs> onStart,
            Action<IAcquisitionTask, ProgressEventArgs> onProgress,
            Action<IAcquisitionTask, TaskCompleteEventArgs> onComplete, ILogger logger) : base(onStart, onProgress, onComplete, logger)
        {
        }
    }
}
