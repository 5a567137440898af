/*
 * Attaches a continuation that runs only when the task faults. It logs each inner exception, then
 * calls the optional callback.
 */
using System;
using System.Threading.Tasks;

using UtilitiesLib.Logs;

namespace Utilities.Extensions
{
  public static class TaskExtensions
  {
    public static void LogExceptions(this Task task, Action onException)
    {
      task.ContinueWith(t =>
      {
        // Flatten unwraps nested AggregateExceptions so every underlying exception is logged
        // separately.
        foreach (var e in t.Exception.Flatten().InnerExceptions)
        {
          ExceptionLogger.ReportAndLogException(e, true);
        }

        if (onException != null)
        {
          onException();
        }
      }, TaskContinuationOptions.OnlyOnFaulted);
    }
  }
}
