/*
 * Downloads a queued file through a per-context download client and writes its bytes to the store
 * path, reporting one (FileFinishedResult, file) pair. If the store already has the file with the
 * expected hash, it reports success at once; otherwise the pruner must first clear any invalid
 * file there. A client from the factory then fetches the content and Store writes it. Download and
 * write errors are each caught into a tuple and given their own FailureType, other exceptions map
 * to System, and a requested cancellation replaces any failure with Canceled.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;

namespace Files.Sdk.Services
{
    internal class Downloader : IDownloader
    {
        private readonly IDownloadClientFactory _downloadClientFactory;
        private readonly IFileSystemManager _fileSystemManager;
        private readonly IFileChecker _fileChecker;
        private readonly IFilePruner _filePruner;
        private readonly ISchedulerProvider _schedulerProvider;

        public Downloader(IDownloadClientFactory downloadClientFactory, 
            IFileSystemManager fileSystemManager, 
            IFileChecker fileChecker,
            IFilePruner filePruner,
            ISchedulerProvider schedulerProvider)
        {
            _downloadClientFactory = downloadClientFactory;
            _fileSystemManager = fileSystemManager;
            _fileChecker = fileChecker;
            _filePruner = filePruner;
            _schedulerProvider = schedulerProvider;
        }
        
        public IObservable<(FileFinishedResult result, DownloadQueueFile file)> Download(DownloadQueueFile fileToDownload)
        {
            // Computed immediately when Download runs, since Observable.Return only replays the
            // bool.
            var checkIfFileExistsOnStore = Observable.Return(
                _fileChecker.ExistsOnStoreFullPath(fileToDownload.Hash, fileToDownload.StoreFullPath));
            
            var ensureFileIsValidOnStore = 
                _filePruner.EnsureThereIsNoInvalidFile(fileToDownload.StoreFullPath, fileToDownload.Hash)
                    .MergeSelect(ensuredWithSuccess => {
                        // A false pruner result ends the pipeline here, so no client is created
                        // and nothing is downloaded.
                        if (!ensuredWithSuccess)
                            return Failure.Invoke(fileToDownload, new Error(
                                $"Failed to erase invalid file {fileToDownload.Hash}",
                                nameof(Downloader), FailureType.EraseInvalidFile));
                        
                        // The steps run in order: create the client, download with the file's
                        // cancellation token, then store; download errors arrive in the tuple's
                        // error slot rather than as OnError.
                        return GenerateClient(fileToDownload)
                            .MergeSelect(DownloadStep(fileToDownload))
                            .MergeSelect(downloadedTuple =>
                            {
                                // The download exception is kept only as text appended to the
                                // message, and unlike the System case the exception object is not
                                // attached to the Error.
                                if (downloadedTuple.error != null)
                                {
                                    return Failure(fileToDownload, new Error(
                                        $"Failed to download file {fileToDownload.Hash}: {downloadedTuple.error}",
                                        nameof(Downloader), FailureType.UnableToDownloadFile));
                                }

                                return Store(downloadedTuple.file, downloadedTuple.content)
                                    .MergeSelect(storeTuple => storeTuple.error == null
                                        ? Success(fileToDownload)
                                        : Failure(fileToDownload, new Error(
                                            $"Failed to store file {storeTuple.file.Hash} at {storeTuple.file.StoreFullPath} : {storeTuple.error}",
                                            nameof(Downloader), FailureType.UnableToStoreFile)));
                            });
                    });

            // Catches exceptions that escape the per-step catches, such as a pruner error, and
            // keeps the exception in the Error.
            var downloadFile = ensureFileIsValidOnStore
                .Catch<(FileFinishedResult, DownloadQueueFile), Exception>(e =>
                    Failure(fileToDownload, new Error(e.Message, nameof(Downloader), FailureType.System, e)));

            return checkIfFileExistsOnStore
                .MergeSelect(existsFile =>
                    existsFile
                        ? AlreadyExists(fileToDownload)
                        : downloadFile);
        }

        private IObservable<IDownloadClient> GenerateClient(QueueFile fileToDownload)
        {
            // The factory is called, with the file's Context, when GenerateClient runs, which
            // happens only after the pruner has succeeded.
            return Observable.Return(_downloadClientFactory.Create(fileToDownload.Context));
        }

        private Func<IDownloadClient, IObservable<(Exception error, DownloadQueueFile file, byte[] content)>> DownloadStep(DownloadQueueFile fileToDownload)
        {
            // Returned as a function so MergeSelect can pass in the client while the lambda closes
            // over fileToDownload; on error the tuple carries a null content array.
            return downloadClient =>
                downloadClient.Download(fileToDownload, fileToDownload.CancellationToken.Token)
                    .ObserveOn(_schedulerProvider.ThreadPool)
                    .Select(content => (error: (Exception) null, file: fileToDownload, content))
                    .Catch<(Exception error, DownloadQueueFile file, byte[] content), Exception>(ex => Observable.Return((error: ex, file: fileToDownload, content: (byte[])null)));
        }

        private IObservable<(Exception error, DownloadQueueFile file)> Store(DownloadQueueFile fileToDownload, byte[] fileContent)
        {
            // Write errors are caught into the tuple so they become UnableToStoreFile rather than
            // System, and results are observed on the provider's ThreadPool scheduler.
            return _fileSystemManager.Create(fileToDownload.StoreFullPath, fileContent)
                .ObserveOn(_schedulerProvider.ThreadPool)
                .Select(_ => (error: (Exception) null, file: fileToDownload))
                .Catch<(Exception error, DownloadQueueFile file), Exception>(ex => Observable.Return((error: ex, file: fileToDownload)));
        }

        /// <summary>
        /// Cancellation takes priority over the given error: if the file's cancellation was
        /// requested, for example when the token aborts a download, the result reads Canceled
        /// instead of UnableToDownloadFile.
        /// </summary>
        private static Func<DownloadQueueFile, Error, IObservable<(FileFinishedResult, DownloadQueueFile)>> Failure
        {
            get
            {
                return (fileToDownload, error) =>
                    Observable.Return((new FileFinishedResult(fileToDownload.CancellationToken.IsCancellationRequested
                            ? new Error($"File {fileToDownload.Hash} download was canceled",
                                nameof(Downloader), FailureType.Canceled)
                            : error),
                        fileToDownload));
            }
        }

        /// <summary>
        /// Produces the same null-error result as Success, so callers see an existing file and a
        /// fresh download as identical.
        /// </summary>
        private static Func<DownloadQueueFile, IObservable<(FileFinishedResult, DownloadQueueFile)>> AlreadyExists
        {
            get { return (fileToDownload) => Observable.Return((new FileFinishedResult(null), fileToDownload)); }
        }

        private static Func<DownloadQueueFile, IObservable<(FileFinishedResult, DownloadQueueFile)>> Success
        {
            get { return (fileToDownload) => Observable.Return((new FileFinishedResult(null), fileToDownload)); }
        }
    }
}
