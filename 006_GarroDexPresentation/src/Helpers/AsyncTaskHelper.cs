/*
 * Runs synchronous work on the thread pool and races it against a Task.Delay so callers wait no
 * longer than a time limit, with three result styles: Run retries the function while a predicate
 * asks for it and throws TimeoutException, ExecuteTaskWithTimeOut reports success as a bool and
 * logs failures and timeouts through Serilog, and ExecuteTaskWithTimeOutAndException passes on the
 * work's own exception or a TimeoutException. Each method uses one CancellationTokenSource for the
 * work and one for the delay. When the work finishes first, the delay is cancelled. When the delay
 * finishes first, the work's token is cancelled.
 */
using Serilog;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace GarroDex.Presentation.Helpers
{
    public static class AsyncTaskHelper
    {
        /// <summary>
        /// Default time limit in milliseconds, used by every method: 15 seconds.
        /// </summary>
        private const int Timeout = 15000;

        /// <summary>
        /// Calls function up to retries + 1 times, sleeping between attempts, and returns the first
        /// result the predicate does not reject, or else the last result; with no predicate it
        /// returns after one call. Example: retries = 2 and a predicate that always returns true
        /// give calls at retry 0 and 1, each followed by a sleep, and a returned call at retry 2
        /// because 3 &gt; 2. The whole loop, sleeps included, must finish within
        /// millisecondsTimeout.
        /// </summary>
        public static async Task<TResult> Run<TResult>(Func<TResult> function, Func<TResult, bool> retryPredicate = null, int retries = 5, int millisecondsDelayBetweenRetries = 1000, int millisecondsTimeout = Timeout)
        {
            // A negative count would skip the loop entirely and return the default value, so it is
            // rejected up front.
            if (retries < 0)
            {
                throw new ArgumentException("Number of retries must be zero or greater than zero", nameof(retries));
            }

            var taskCancellationToken = new CancellationTokenSource();
            var delayCancellationToken = new CancellationTokenSource();

            var task = Task.Run(() =>
            {
                for (int retry = 0; retry <= retries; retry++)
                {
                    // The token is cancelled only when the timeout fires, so the loop stops before
                    // its next attempt.
                    if (taskCancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    
                    var result = function.Invoke();

                    if (retryPredicate == null || retry + 1 > retries || !retryPredicate.Invoke(result))
                    {
                        return result;
                    }

                    Thread.Sleep(millisecondsDelayBetweenRetries);
                }

                // Reached only through the break above, because the final iteration always
                // returns; the caller has already thrown by then, so nobody reads this value.
                return default(TResult);
            }, taskCancellationToken.Token);

            var completedTask = await Task.WhenAny(task, Task.Delay(millisecondsTimeout, delayCancellationToken.Token));
            if (completedTask != task)
            {
                taskCancellationToken.Cancel();
                throw new TimeoutException();
            }

            // The work won the race, so the pending delay timer is stopped.
            delayCancellationToken.Cancel();

            // Awaiting the finished task rethrows any exception from function.
            return await task;
        }

        /// <summary>
        /// Returns true when the function finishes within taskTimeOut, after handing its result to
        /// updateReturnValue if one is given. Returns false when the function throws or runs out of
        /// time, and logs the problem against the delegate's target type.
        /// </summary>
        public static async Task<bool> ExecuteTaskWithTimeOut<TResult>(Func<TResult> functionToExecute, Action<TResult> updateReturnValue = null, int taskTimeOut = Timeout)
        {
            try
            {
                var taskCancellationToken = new CancellationTokenSource();
                var task = Task.Run(functionToExecute, taskCancellationToken.Token);
                var delayCancellationToken = new CancellationTokenSource();
                var delayTask = Task.Delay(taskTimeOut, delayCancellationToken.Token);
                var completedTask = await Task.WhenAny(task, delayTask);
                if (completedTask == task)
                {
                    // This is skipped when the delay has already completed, since there is then no
                    // timer left to stop.
                    if (!delayTask.IsCompleted)
                    {
                        delayCancellationToken.Cancel();
                    }
                    if (task.IsFaulted)
                    {
                        // InnerException unwraps the AggregateException that a faulted task holds,
                        // so the log shows the function's own exception.
                        Log.ForContext(functionToExecute.Target.GetType())
                        .Error(task.Exception.InnerException, "Error executing task");
                        return false;
                    }
                    if (updateReturnValue != null)
                    {
                       updateReturnValue(task.Result);
                    }

                    return true;
                }

                // On a timeout the function may still be running; cancelling its token only keeps
                // it from starting if it has not begun yet.
                Log.ForContext(functionToExecute.Target.GetType())
                    .Error($"TimeOut: {functionToExecute.Method}");

                taskCancellationToken.Cancel();
                return false;
            }
            catch (Exception e)
            {
                // When the delegate has no target, as with a static method, this class is used as
                // the log context. Exceptions thrown by updateReturnValue also end up here.
                Log.ForContext(functionToExecute.Target?.GetType() ?? typeof(AsyncTaskHelper))
                    .Error(e, "Error executing task");
                return false;
            }
        }

        /// <summary>
        /// Works like the generic overload for work that returns nothing, but logs a timeout as a
        /// warning instead of an error.
        /// </summary>
        public static async Task<bool> ExecuteTaskWithTimeOut(Action functionToExecute, int taskTimeOut = Timeout)
        {
            try
            {
                var taskCancellationToken = new CancellationTokenSource();
                var task = Task.Run(functionToExecute, taskCancellationToken.Token);
                var delayCancellationToken = new CancellationTokenSource();
                var delayTask = Task.Delay(taskTimeOut, delayCancellationToken.Token);
                var completedTask = await Task.WhenAny(task, delayTask);
                if (completedTask == task)
                {
                    if (!delayTask.IsCompleted)
                    {
                        delayCancellationToken.Cancel();
                    }
                    if (task.IsFaulted)
                    {
                        Log.ForContext(functionToExecute.Target.GetType())
                        .Error(task.Exception.InnerException, "Error executing task");
                        return false;
                    }
                    return true;
                }

                Log.ForContext(functionToExecute.Target.GetType())
                    .Warning($"TimeOut: {functionToExecute.Method}");

                taskCancellationToken.Cancel();
                return false;
            }
            catch (Exception e)
            {
                Log.ForContext(functionToExecute.Target?.GetType() ?? typeof(AsyncTaskHelper))
                    .Error(e, "Error executing task");
                return false;
            }
        }

        /// <summary>
        /// Unlike ExecuteTaskWithTimeOut, failures reach the caller, either as the function's own
        /// exception or as a TimeoutException.
        /// </summary>
        public static async Task<TResult> ExecuteTaskWithTimeOutAndException<TResult>(Func<TResult> functionToExecute, int taskTimeOut = Timeout)
        {
            var taskCancellationToken = new CancellationTokenSource();
            var task = Task.Run(functionToExecute, taskCancellationToken.Token);
            var delayCancellationToken = new CancellationTokenSource();
            var delayTask = Task.Delay(taskTimeOut, delayCancellationToken.Token);
            var completedTask = await Task.WhenAny(task, delayTask);
            if (completedTask == task)
            {
                if (!delayTask.IsCompleted)
                {
                    delayCancellationToken.Cancel();
                }
                if (task.IsFaulted)
                {
                    // Throwing InnerException instead of the AggregateException keeps the original
                    // exception type for the caller's catch, but the rethrow resets its stack
                    // trace.
                    throw task.Exception.InnerException;
                }

                return task.Result;
            }

            taskCancellationToken.Cancel();
            throw new TimeoutException();
        }

        /// <summary>
        /// Version of the method above for work that returns nothing, with the same exception
        /// rules.
        /// </summary>
        public static async Task ExecuteTaskWithTimeOutAndException(Action functionToExecute, int taskTimeOut = Timeout)
        {
            var taskCancellationToken = new CancellationTokenSource();
            var task = Task.Run(functionToExecute, taskCancellationToken.Token);
            var delayCancellationToken = new CancellationTokenSource();
            var delayTask = Task.Delay(taskTimeOut, delayCancellationToken.Token);
            var completedTask = await Task.WhenAny(task, delayTask);
            if (completedTask == task)
            {
                if (!delayTask.IsCompleted)
                {
                    delayCancellationToken.Cancel();
                }
                if (task.IsFaulted)
                {
                    throw task.Exception.InnerException;
                }

                return;
            }

            taskCancellationToken.Cancel();
            throw new TimeoutException();
        }
    }
}
