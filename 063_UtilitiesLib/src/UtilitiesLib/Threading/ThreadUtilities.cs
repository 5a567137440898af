using System;
using System.Threading;
using System.Threading.Tasks;

namespace UtilitiesLib.Threading
{
    /// <summary>    
    /// Class <c>ThreadUtilities</c> implements <see href="TaskFactory"/> that ensures the operation is done in a Single Thread Apartment (<see href="STA Mode" >See : 3.5.3.5 STA Threads</see>) using <see href="Task<TResult>"/> extensions.
    /// </summary>
    /// <example>
    /// Operation:
    /// <code>
    /// public async Task<IList<DicomFile>> ReadDicomFilesAsync(IEnumerable<string> filePaths)
    /// {
    ///     IList<DicomFile> allFiles = new AsyncObservableCollection<DicomFile>();
    ///     foreach (string s_FolderPath in filePaths)
    ///     {
    ///         IList<DicomFile> dicomFiles = await ThreadUtilities.StartSTATask(() =&gt; DicomFile.LoadDicomThumbnails(s_FolderPath));
    ///         if (dicomFiles == null)
    ///         {
    ///             Log.Error(new ArgumentNullException(), LocalizationLists.CONTACT_A3402);
    ///         }
    ///         else
    ///         {
    ///             allFiles.AddRange(dicomFiles);
    ///         }
    ///     }
    ///
    ///     return allFiles.OrderBy(file =&gt; file.Index).ToList();
    /// }
    /// </code>
    /// </example>
    public static class ThreadUtilities
    {
        /// <summary>
        /// Methods to exucte a function on a single thread apartment.
        /// </summary>
        /// <param name="action">The method to be performed.</param>
        /// <returns>A task to await the completion of a method execution.</returns>
        public static Task StartSTATask(Action action)
        {
            // Bridges a dedicated thread to a Task; an exception in the action is passed to the
            // task instead of ending the thread's process.
            TaskCompletionSource<object> source = new TaskCompletionSource<object>();
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                    source.SetResult(null);
                }
                catch (Exception e)
                {
                    source.SetException(e);
                }
            });
            // Apartment state must be set before Start; setting it afterwards throws.
            thread.SetApartmentState(ApartmentState.STA);
            // A new foreground thread is created per call, with no pooling, so the process waits
            // for it before exiting.
            thread.Start();
            return source.Task;
        }

        /// <summary>
        /// Methods to exucte a function on a single thread apartment.
        /// </summary>
        /// <typeparam name="TResult">Function result type.</typeparam>
        /// <param name="function">The method to be performed.</param>
        /// <returns>A task with a return value to await the completion of a method execution.</returns>
        public static Task<TResult> StartSTATask<TResult>(Func<TResult> function)
        {
            var source = new TaskCompletionSource<TResult>();
            var thread = new Thread(() =>
            {
                try
                {
                    // function runs before SetResult, so its exception is caught and faults the
                    // task instead of leaving it pending.
                    source.SetResult(function());
                }
                catch (Exception e)
                {
                    source.SetException(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return source.Task;
        }
    }
}
