/*
 * Base class for install steps. It runs subclass work on the caller's thread and turns its outcome
 * into events. Run can first block until UnlockTask is called. It then raises TaskStarted, checks
 * for cancellation, calls DoWork and raises TaskComplete with the result. An exception becomes
 * Failed, or Canceled if cancellation happened. The constructor subscribes to the shared
 * cancellation source, so AbortWork can run on another thread at any time, even before Run.
 */
using System;
using System.Threading;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    public abstract class SetupTask : ISetupTask
    {
        /// <summary>
        /// A manual-reset event stays set after UnlockTask, so a Run that comes after the unlock
        /// does not block.
        /// </summary>
        private readonly ManualResetEvent _waitReset = new ManualResetEvent(false);
        private bool _isWaitingForExternalCompletion;

        protected SetupTask(string name, ILogger logger, ICancellationSource cancellationSource, bool hasWait = false)
        {
            CancellationSource = cancellationSource;
            Name = name;
            Logger = logger;
            _isWaitingForExternalCompletion = hasWait;

            // Every task built on this class calls AbortWork when the shared source is cancelled.
            // This includes the components inside a CompositeTask, as well as the composite
            // itself.
            cancellationSource.Cancelled += OnCancelled;
        }

        private void OnCancelled(object sender, EventArgs e)
        {
            AbortWork();
        }

        protected abstract void AbortWork();

        public void Run()
        {
            //Usecase: wait for unfinished Prerequisite i.e. wait for .NET to be ready before installing setup exe
            if (_isWaitingForExternalCompletion)
            {
                LogDebug("Waiting for a prerequisite task to finish...");
                _waitReset.WaitOne();
                LogDebug("Prerequisite has finished. moving on...");
            }
            else
            {
                LogDebug("Nothing to wait on, initiating task...");
            }

            // Started is raised even when cancellation is already pending, so listeners always see
            // a start before the completion.
            RaiseTaskStarted();
            
            try
            {
                if (CancellationSource.IsCanceled)
                {
                    RaiseTaskComplete(TaskResult.Canceled, new string[0]);
                    return;
                }
                var (result, extra) = DoWork();
                LogDebug($"Task completed: {result}");
                RaiseTaskComplete(result, extra);
            }
            catch (Exception ex)
            {
                // Failures after cancellation are expected, for example from a killed process, so
                // they are not logged as errors.
                if (!CancellationSource.IsCanceled) LogError(ex, $"Task {GetType().Name} failed");
                RaiseTaskComplete(CancellationSource.IsCanceled ? TaskResult.Canceled : TaskResult.Failed, new string[0]);
            }
        }

        public virtual void UnlockTask()
        {
            _isWaitingForExternalCompletion = false;
            _waitReset.Set();
        }

        public abstract (TaskResult, string[]) DoWork();

        public event TaskCompleteEventHandler TaskComplete;

        protected virtual void RaiseTaskComplete(TaskResult result, string[] extraParameters)
        {
            // Complete is set before the event is invoked, so handlers already see the task as
            // complete.
            Complete = true;
            TaskComplete?.Invoke(this, new TaskCompleteEventArgs(result, extraParameters));
        }

        public event TaskStartedEventHandler TaskStarted;

        protected virtual void RaiseTaskStarted()
        {
            TaskStarted?.Invoke(this, new TaskStartedEventArgs());
        }

        public event ProgressEventHandler TaskProgress;

        protected virtual void RaiseTaskProgressed(ProgressEventArgs ev)
        {
            TaskProgress?.Invoke(this, ev);
        }

        public string Name { get; }

        public bool Complete { get; protected set; }

        protected ILogger Logger { get; }

        protected ICancellationSource CancellationSource { get; }

        protected void LogDebug(string message)
        {
            // Prefixes the type and task name, for example "[ExtractZipTask] [Decompress InTouch
            // RunningWizard] message".
            Logger.Debug($"[{GetType().Name}] [{Name}] {message}");
        }

        protected void LogError(Exception ex, string message)
        {
            Logger.Error(ex, $"[{GetType().Name}] [{Name}] {message}");
        }

        protected void LogError(string message)
        {
            Logger.Error($"[{GetType().Name}] [{Name}] {message}");
        }
    }
}
