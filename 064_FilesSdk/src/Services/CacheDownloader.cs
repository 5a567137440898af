/*
 * Copies a queued file from its cache path to its store path and reports the outcome as one
 * (FileFinishedResult, file) pair. Download first checks whether the store already holds the file
 * with the expected hash, and if so reports success without copying. Otherwise the pruner must
 * clear any invalid file at the store path before CopyFromCache runs. Pruner failure, copy errors
 * and unexpected exceptions each become a FileFinishedResult carrying an Error rather than an
 * OnError, and a requested cancellation turns any such failure into a Canceled error.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Files.Sdk.Domain;
using Files.Sdk.Domain.Exceptions;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;

namespace Files.Sdk.Services
{
    internal class CacheDownloader : ICacheDownloader
    {
        private readonly IFileSystemManager _fileSystemManager;
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly IFileChecker _fileChecker;
        private readonly IFilePruner _filePruner;

        public CacheDownloader(
            IFileSystemManager fileSystemManager,
            ISchedulerProvider schedulerProvider,
            IFileChecker fileChecker,
            IFilePruner filePruner)
        {
            _fileSystemManager = fileSystemManager;
            _schedulerProvider = schedulerProvider;
            _fileChecker = fileChecker;
            _filePruner = filePruner;
        }

        public IObservable<(FileFinishedResult, CacheQueueFile)> Download(CacheQueueFile fileToDownload)
        {
            // The existence check and the pruner call both run when Download is called, not on
            // subscription: Observable.Return only replays an already computed bool, and
            // EnsureThereIsNoInvalidFile is invoked to build ensureFileIsValidOnStore even when
            // the file turns out to exist.
            var checkIfFileExistsOnStore = Observable.Return(
                _fileChecker.ExistsOnStoreFullPath(fileToDownload.Hash, fileToDownload.StoreFullPath));
            
            var ensureFileIsValidOnStore = _filePruner.EnsureThereIsNoInvalidFile(fileToDownload.StoreFullPath,
                    fileToDownload.Hash)
                .MergeSelect(ensuredWithSuccess =>
                    ensuredWithSuccess
                        ? CopyFromCache(fileToDownload)
                        : Failure(fileToDownload, new Error($"Failed to erase invalid file {fileToDownload.Hash}",
                            nameof(CacheDownloader), FailureType.EraseInvalidFile)));

            // Exceptions that escape the pruner or copy chain are mapped to a System failure that
            // keeps the original exception, so subscribers get a result instead of an error.
            var downloadFile = ensureFileIsValidOnStore
                .Catch<(FileFinishedResult, CacheQueueFile), Exception>(e =>
                    Failure(fileToDownload, new Error(e.Message, nameof(CacheDownloader), FailureType.System, e)));

            return checkIfFileExistsOnStore
                .MergeSelect(existsFile =>
                    existsFile
                        ? AlreadyExists(fileToDownload)
                        : downloadFile);
        }

        private IObservable<(FileFinishedResult, CacheQueueFile)> CopyFromCache(CacheQueueFile fileToDownload)
        {
            // Copy errors are caught into the tuple's error slot so they are reported as
            // CopyFileFromCache with the exception text, not as the outer System failure; later
            // steps run on the provider's ThreadPool scheduler.
            return _fileSystemManager.Copy(fileToDownload.CacheFullPath, fileToDownload.StoreFullPath)
                .ObserveOn(_schedulerProvider.ThreadPool)
                .Select(_ => (error: (Exception) null, file: fileToDownload))
                .Catch<(Exception error, CacheQueueFile file), Exception>(ex => Observable.Return((error: ex, file: fileToDownload)))
                .MergeSelect(copyTuple =>
                    copyTuple.error == null
                        ? Success(fileToDownload)
                        : Failure(fileToDownload, new Error(
                            $"Failed to copy file {fileToDownload.Hash} from cache: {copyTuple.error}",
                            nameof(CacheDownloader), FailureType.CopyFileFromCache)));
        }

        /// <summary>
        /// If the file's cancellation was requested, the passed error is discarded and replaced
        /// with a Canceled error, so a copy that failed because of cancellation reads as Canceled.
        /// </summary>
        private static Func<CacheQueueFile, Error, IObservable<(FileFinishedResult, CacheQueueFile)>> Failure
        {
            get
            {
                return (fileToDownload, error) =>
                    Observable.Return((new FileFinishedResult(fileToDownload.CancellationToken.IsCancellationRequested
                            ? new Error($"File {fileToDownload.Hash} cached download was canceled",
                                nameof(CacheDownloader), FailureType.Canceled)
                            : error),
                        fileToDownload));
            }
        }

        /// <summary>
        /// Builds the same null-error result as Success, so a caller cannot tell from the result
        /// whether the file was copied or already present.
        /// </summary>
        private static Func<CacheQueueFile, IObservable<(FileFinishedResult, CacheQueueFile)>> AlreadyExists
        {
            get { return (fileToDownload) => Observable.Return((new FileFinishedResult(null), fileToDownload)); }
        }

        private static Func<CacheQueueFile, IObservable<(FileFinishedResult, CacheQueueFile)>> Success
        {
            get { return (fileToDownload) => Observable.Return((new FileFinishedResult(null), fileToDownload)); }
        }
    }
}
