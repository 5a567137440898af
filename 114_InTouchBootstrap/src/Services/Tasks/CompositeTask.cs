/*
 * Runs a fixed list of component tasks one after another as if they were one task, and reports
 * their combined progress. DoWork starts the first component, then blocks on an auto-reset event.
 * Each component's completion handler does one of two things: it starts the next component, or it
 * signals the event after the last component, a failure or a cancellation. Handlers are attached
 * only to the running component and are detached before the chain moves on. The running
 * component's progress is raised again, carrying its own share of the whole and the total of the
 * shares already finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class CompositeTask : SetupTask, IAcquisitionTask, IExecutionTask
    {
        /// <summary>
        /// Components run in list order. _currentTaskIndex starts at 0 and only grows, so
        /// CurrentTask is always the one now running.
        /// </summary>
        private readonly List<ComponentTask> _tasks = new List<ComponentTask>();
        private readonly AutoResetEvent _autoResetEvent;
        private TaskResult _lastTaskResult;
        private int _currentTaskIndex;
        /// <summary>
        /// Total PercentageOfTotal of the finished components. For a 90/10 pair it is 0 while the
        /// first runs and 90 while the second runs.
        /// </summary>
        private int _currentBaseProgress;

        internal CompositeTask(string taskName, ILogger logger, ICancellationSource cancellationSource, bool hasWait = false, params ComponentTask[] tasks)
            : base(taskName, logger, cancellationSource, hasWait)
        {
            if (!tasks.Any()) throw new ArgumentNullException(nameof(tasks));
            // Shares must add up to exactly 100. For example, 90 + 10 passes, but 90 + 20 throws.
            if (tasks.Sum(task => task.PercentageOfTotal) != 100) throw new ArgumentNullException(nameof(tasks), "Sum of task percentages should be 100");

            foreach (var task in tasks)
            {
                _tasks.Add(task);
            }

            _autoResetEvent = new AutoResetEvent(false);
        }

        protected override void AbortWork()
        {
            // Detaching keeps a component that is still running from reaching OnComponentCompleted
            // and starting the next one. Setting the event releases DoWork. This also runs when
            // the shared cancellation source fires.
            DetachFrom(CurrentTask);
            _autoResetEvent.Set();
        }

        public override (TaskResult, string[]) DoWork()
        {
            InitiateTask();
            _autoResetEvent.WaitOne();
            // Cancellation wins over any recorded result, even Success.
            return (CancellationSource.IsCanceled ? TaskResult.Canceled : _lastTaskResult, Array.Empty<string>());
        }

        private ComponentTask CurrentTask => _tasks[_currentTaskIndex];

        private void InitiateTask()
        {
            var task = CurrentTask;
            AttachTo(task);
            // If cancellation already happened before this component started, the chain stops here
            // without running it.
            if (CancellationSource.IsCanceled)
            {
                AbortWork();
                return;
            }
            task.ExecutingTask.Run();
        }

        private void AttachTo(ComponentTask task)
        {
            task.ExecutingTask.TaskStarted += OnComponentStarted;
            task.ExecutingTask.TaskProgress += OnComponentProgress;
            task.ExecutingTask.TaskComplete += OnComponentCompleted;
        }

        private void DetachFrom(ComponentTask task)
        {
            task.ExecutingTask.TaskStarted -= OnComponentStarted;
            task.ExecutingTask.TaskProgress -= OnComponentProgress;
            task.ExecutingTask.TaskComplete -= OnComponentCompleted;
        }

        private void OnComponentProgress(object sender, ProgressEventArgs e)
        {
            RaiseCompositeProgress(e.ProgressType, e.Elapsed, e.ExpectedTotal);
        }

        /// <summary>
        /// Each progress type is turned into its matching event args with the current base and
        /// share. Any type not listed is sent as a plain percentage.
        /// </summary>
        private void RaiseCompositeProgress(ProgressType pType, long elapsed, long total)
        {
            switch (pType)
            {
                case ProgressType.BytesReceived:
                    RaiseTaskProgressed(new BytesAcquiredProgressEventArgs(elapsed, total, _currentBaseProgress, CurrentTask.PercentageOfTotal));
                    break;
                case ProgressType.TimeInSeconds: 
                    RaiseTaskProgressed(new ExpectedTimeProgressEventArgs(elapsed, total, _currentBaseProgress, CurrentTask.PercentageOfTotal));
                    break;
                case ProgressType.NumberOfFiles:
                    RaiseTaskProgressed(new FilesExtractedProgressEventArgs(elapsed, total, _currentBaseProgress, _tasks[_currentTaskIndex].PercentageOfTotal));
                    break;
                default:
                    RaiseTaskProgressed(new ProgressEventArgs(ProgressType.Percent, elapsed, total, _currentBaseProgress, CurrentTask.PercentageOfTotal));
                    break;
            }
        }

        /// <summary>
        /// A component's start is not passed on, because SetupTask.Run already raised this
        /// composite's own start.
        /// </summary>
        private static void OnComponentStarted(object sender, TaskStartedEventArgs e)
        {
        }

        private void OnComponentCompleted(object sender, TaskCompleteEventArgs e)
        {
            // After cancellation, AbortWork has already signalled DoWork, so nothing more is done
            // here.
            if (CancellationSource.IsCanceled) return;
            // The first result that is not Success ends the chain and becomes the composite's
            // result.
            if(e.Result != TaskResult.Success)
            {
                _lastTaskResult = e.Result;
                AbortWork();
                return;
            }
            
            DetachFrom(CurrentTask);
            if (_currentTaskIndex == _tasks.Count - 1)
            {
                _lastTaskResult = e.Result;
                _autoResetEvent.Set();
                return;
            }
            // The finished share is added before the index moves on, so progress from the next
            // component starts where this one ended.
            _currentBaseProgress += _tasks[_currentTaskIndex].PercentageOfTotal;
            _currentTaskIndex++;
            InitiateTask();
        }
    }
}
