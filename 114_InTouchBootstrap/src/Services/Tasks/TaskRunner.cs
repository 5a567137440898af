/*
 * Queues setup tasks and runs them strictly one at a time on thread-pool threads, passing their
 * start, progress and completion to callbacks on the UI dispatcher. Next hands the task to a pool
 * thread, which enqueues it and then tries to drain the queue. NextSemaphore lets only one thread
 * drain at a time. RunSemaphore is taken before each task and released only by that task's
 * completion handler, so each task must raise TaskComplete or the queue stalls. Each result is
 * recorded per task and logged with the elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    public abstract class TaskRunner<T> where T : ISetupTask
    {
        private readonly Action<T, TaskStartedEventArgs> _onStart;
        private readonly Action<T, ProgressEventArgs> _onProgress;
        private readonly Action<T, TaskCompleteEventArgs> _onComplete;
        private readonly ILogger _logger;
        private Queue<T> Queue { get; } = new Queue<T>();
        /// <summary>
        /// Holds one entry per enqueued task; Dictionary.Add throws if the same task instance is
        /// enqueued twice.
        /// </summary>
        private Dictionary<T, (TaskResult, string[])> TaskResults { get; } = new Dictionary<T, (TaskResult, string[])>();
        private Semaphore EnqueueDequeueSemaphore { get; } = new Semaphore(1, 1);
        private Semaphore RunSemaphore { get; } = new Semaphore(1, 1);
        private Semaphore NextSemaphore { get; } = new Semaphore(1, 1);

        protected TaskRunner(
            Action<T, TaskStartedEventArgs> onStart,
            Action<T, ProgressEventArgs> onProgress,
            Action<T, TaskCompleteEventArgs> onComplete,
            ILogger logger)
        {
            _onStart = onStart;
            _onProgress = onProgress;
            _onComplete = onComplete;
            _logger = logger;
        }

        public void Next(T task)
        {
            // Returns at once. The task is queued and run later on a pool thread.
            ThreadPool.QueueUserWorkItem(EnqueueAndRun, task);
        }

        private void EnqueueAndRun(object state)
        {
            var csTask = (T)state;
            Enqueue(csTask);
            Run();
        }

        public void Enqueue(T task)
        {
            EnqueueDequeueSemaphore.WaitOne();
            Queue.Enqueue(task);
            TaskResults.Add(task, default);
            EnqueueDequeueSemaphore.Release();
        }

        private T Dequeue()
        {
            EnqueueDequeueSemaphore.WaitOne();
            var task = Queue.Dequeue();
            EnqueueDequeueSemaphore.Release();
            return task;
        }

        private void Run()
        {
            // A second caller blocks here until the current drain ends. It then usually finds the
            // queue empty and leaves.
            NextSemaphore.WaitOne();

            while (Queue.Count > 0)
            {
                // The next task cannot start until the previous one's TaskCompleteHandler releases
                // this semaphore.
                RunSemaphore.WaitOne();
                TimeAndLog(RunNext);
            }

            NextSemaphore.Release();
        }

        private void TimeAndLog(Func<T> action)
        {
            var sw = Stopwatch.StartNew();
            var task = action();
            sw.Stop();
            _logger.Info($"[{GetType().Name}] Task '{task.Name}' finished with status '{TaskResults[task]}' and took '{sw.Elapsed}'");
        }

        private T RunNext()
        {
            var task = Dequeue();
            task.TaskComplete += TaskCompleteHandler;
            task.TaskStarted += TaskStartedHandler;
            // Runs synchronously, so TaskCompleteHandler has normally stored the result before
            // TimeAndLog reads it.
            task.Run();
            return task;
        }

        private void TaskStartedHandler(object sender, TaskStartedEventArgs e)
        {
            var task = (ISetupTask)sender;
            task.TaskStarted -= TaskStartedHandler; //once only
            // Progress is subscribed only after the start, and only for as long as the task runs.
            task.TaskProgress += TaskProgressHandler;

            OnUiThread(() => _onStart.Invoke((T)task, e));
        }

        private void TaskProgressHandler(object sender, ProgressEventArgs e)
        {
            var task = (T)sender;
            OnUiThread(() => _onProgress.Invoke(task, e));
        }

        private void TaskCompleteHandler(object sender, TaskCompleteEventArgs e)
        {
            var task = (ISetupTask)sender;
            task.TaskComplete -= TaskCompleteHandler; //once only
            task.TaskProgress -= TaskProgressHandler;
            // The result is stored before the UI callback and the release, so the log in
            // TimeAndLog shows it.
            TaskResults[(T)sender] = (e.Result, e.ExtraParameters);
            OnUiThread((() => _onComplete.Invoke((T)task, e)));

            RunSemaphore.Release();
        }

        private static void OnUiThread(Action action)
        {
            // Dispatcher.Invoke blocks the worker thread until the UI thread has run the callback.
            Application.Current.Dispatcher?.Invoke(action);
        }
    }
}
