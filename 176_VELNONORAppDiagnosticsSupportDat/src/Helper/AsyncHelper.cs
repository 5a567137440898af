/*
 * Provides polling helpers that keep calling a query or condition until it succeeds or 6000 ms
 * have passed, then throw AsyncOperationException. RunSync lets a synchronous caller block on
 * asynchronous work by starting it through a shared TaskFactory.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper
{
    [ExcludeFromCodeCoverage]
    public static class AsyncHelper
    {
        /// <summary>
        /// Uses TaskScheduler.Default with no cancellation, so RunSync work starts on the thread
        /// pool rather than on the caller's current scheduler.
        /// </summary>
        private static readonly TaskFactory TaskFactory = new TaskFactory(
            CancellationToken.None,
            TaskCreationOptions.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default);

        private const int DefaultPollingIntervalInMilliseconds = 100;

        private const int TimeoutIntMilliseconds = 6000;

        public static async Task<T> GetResultAsync<T>(Func<Task<T>> query)
        {
            var startTime = DateTime.UtcNow;
            // Elapsed time is checked only before each attempt, so an attempt that starts at 5.9 s
            // still runs to completion. A query that fails instantly gets about 60 tries (6000 /
            // 100).
            while (DateTime.UtcNow - startTime < TimeSpan.FromMilliseconds(TimeoutIntMilliseconds))
            {
                try
                {
                    // The task is awaited inside the try, so a faulted task is retried as well as
                    // an exception thrown while creating it.
                    return await query();
                }
                catch (Exception)
                {
                    await Task.Delay(DefaultPollingIntervalInMilliseconds);
                    continue;
                }
            }

            throw new AsyncOperationException("Unable to get result");
        }

        public static async Task<T> GetResultAsync<T>(Func<T> query)
        {
            var startTime = DateTime.UtcNow;
            while (DateTime.UtcNow - startTime < TimeSpan.FromMilliseconds(TimeoutIntMilliseconds))
            {
                try
                {
                    return query();
                }
                catch (Exception)
                {
                    await Task.Delay(DefaultPollingIntervalInMilliseconds);
                    continue;
                }
            }

            throw new AsyncOperationException("Unable to get result");
        }

        public static async Task AwaitForConditionToBeTrue(
            Func<bool> condition,
            string failMessage = "Condition never verified",
            [CallerMemberName] string memberName = ""
        )
        {
            var startTime = DateTime.UtcNow;
            while (DateTime.UtcNow - startTime < TimeSpan.FromMilliseconds(TimeoutIntMilliseconds))
            {
                try
                {
                    if (condition()) return;
                }
                catch
                {
                    await Task.Delay(DefaultPollingIntervalInMilliseconds);
                    continue;
                }
            }

            // With the default message and a call from a method named Load, the text is "Condition
            // never verified - Load".
            throw new AsyncOperationException($"{failMessage} - {memberName}");
        }

        public static async Task AwaitForConditionToBeTrue(
            Func<Task<bool>> condition,
            string failMessage = "Condition never verified",
            [CallerMemberName] string memberName = ""
        )
        {
            var startTime = DateTime.UtcNow;
            while (DateTime.UtcNow - startTime < TimeSpan.FromMilliseconds(TimeoutIntMilliseconds))
            {
                // There is no try/catch here, so an exception from condition ends the wait at once
                // instead of being retried.
                if (await condition()) return;
                await Task.Delay(DefaultPollingIntervalInMilliseconds);
            }

            throw new AsyncOperationException($"{failMessage} - {memberName}");
        }

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // Unwrap flattens the nested Task from StartNew. GetAwaiter().GetResult() blocks and
            // rethrows the original exception rather than an AggregateException.
            return TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            TaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }
    }

    [Serializable]
    public class AsyncOperationException : Exception
    {
        public AsyncOperationException()
            : this(null, null)
        {
        }

        public AsyncOperationException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Every other public constructor chains here, so message and innerException may both be
        /// null.
        /// </summary>
        public AsyncOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization constructor matching the Serializable attribute.
        /// </summary>
        protected AsyncOperationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
