/*
 * Task runner for execution tasks. It adds no behaviour beyond TaskRunner and only fixes the task
 * type to IExecutionTask.
 */
using System;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class ExecutionRunner : TaskRunner<IExecutionTask>
    {
        public ExecutionRunner(
            Action<IExecutionTask, TaskStartedEventArgs> onStart,
            Action<IExecutionTask, ProgressEventArgs> onProgress,
            Action<IExecutionTask, TaskCompleteEventArgs> onComplete,
            ILogger logger) : base(onStart, onProgress, onComplete, logger)
        {
        }
    }
}
