/*
 * Deletes a file and reports through an observable whether it is gone. The result is true at once
 * if the file did not exist when the method was called. Otherwise it is true only when a directory
 * watcher sees the file deleted within 60 seconds and the file system manager's delete also
 * reports true.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Public;

namespace Files.Sdk.Services
{
    class FilePruner : IFilePruner
    {
        readonly IFileSystemManager _fileSystemManager;
        readonly ISchedulerProvider _schedulerProvider;

        const int DefaultTimeoutInSeconds = 60;

        public FilePruner(IFileSystemManager fileSystemManager, ISchedulerProvider schedulerProvider)
        {
            _fileSystemManager = fileSystemManager;
            _schedulerProvider = schedulerProvider;
        }

        public IObservable<bool> EnsureThereIsNoInvalidFile(string file, string expectedHash)
        {
            var fileExistBeforeDelete = Observable.Return(_fileSystemManager.Exists(file));

            // Take(1) keeps whichever comes first: a delete event whose FullPath equals file,
            // which gives true, or the thread pool timer, which gives false. Using disposes the
            // watcher when that sequence ends.
            var fileDeleted = Observable.Using(() => new FileSystemWatcher(Directory.GetParent(file)?.FullName ?? string.Empty) { EnableRaisingEvents = true }, (watcher) =>
                Observable.Merge(
                    Observable.FromEvent<FileSystemEventHandler, FileSystemEventArgs>(handler => (sender, e) => handler(e), handler => watcher.Deleted += handler, handler => watcher.Deleted -= handler).Where(deletedFile => deletedFile.FullPath == file).Select(_ => true),
                    Observable.Timer(TimeSpan.FromSeconds(DefaultTimeoutInSeconds), _schedulerProvider.ThreadPool).Select(_ => false))
                    .Take(1));

            var deleteFile = _fileSystemManager.Delete(file);

            return fileExistBeforeDelete.MergeSelect(exists =>
            {
                if (!exists) return Observable.Return(true);

                // CombineLatest emits once both sources have a value, so a timeout gives false
                // even if the delete succeeded.
                return fileDeleted.CombineLatest(deleteFile, (watcherResult, deleteResult) => watcherResult && deleteResult);
            });
        }
    }
}
