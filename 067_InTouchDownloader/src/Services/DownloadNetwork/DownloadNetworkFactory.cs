/*
 * Builds TPL Dataflow pipelines that turn a set of manifest files into verified files on disk
 * while reporting download progress. A set posted to the head block is split into one Download per
 * file. Each file then goes through a download stage, a delayed retry stage for CDN connectivity
 * failures, a hash and size check, a write to disk and a batched progress stage. Failures at each
 * stage go to blocks that emit false, and each reported batch emits true, all into one status
 * buffer. All blocks share one linked cancellation source, so an unexpected exception in a stage
 * cancels the whole network, and each per-file outcome is added to a result list that is handed to
 * the network object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.Downloader.Services.DownloadNetwork.Networks;
using InTouch.Downloader.Services.DownloadNetwork.Payloads;
using InTouch.Downloader.Services.Downloader;
using InTouch.Downloader.Strategies;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.FilesManagement.Services.Hash;
using InTouch.IPC.Common;
using InTouch.IPC.Publisher.Abstractions;

namespace InTouch.Downloader.Services.DownloadNetwork
{
    /// <summary>
    /// Builds a fresh pipeline per call. The only state kept between calls is the injected
    /// services, so one factory can serve several networks.
    /// </summary>
    internal class DownloadNetworkFactory : IDownloadNetworkFactory, IDisposable
    {
        /// <summary>
        /// Worker count for every parallel stage: half the logical processors, but at least one.
        /// For example, 8 processors give 4, and 1 processor gives 0, which is raised to 1.
        /// </summary>
        private static readonly int _maxDegreeOfParallelism = Math.Max(Environment.ProcessorCount / 2, 1);

        private readonly IFileDownloaderFactory _downloaderFactory;
        private readonly IFileSystemController _fileSystem;
        private readonly IHashCalculator _hashCalculator;
        private readonly IMessagePublisherFactory _reporterFactory;
        private readonly ILogger _logger;
        private readonly IProvideInTouchFolderContext _inTouchFolderContextProvider;

        /// <summary>
        /// The result list is created here so the pipeline stages fill it and the returned network
        /// reads it. The network receives the head block, the progress block, the status buffer and
        /// the downloader it must release.
        /// </summary>
        public IAppDownloadNetwork GenerateNetworkWithReportingFor(AppNetworkConfiguration configuration, CancellationToken cancellationToken)
        {
            var downloadsResume = new List<DownloadResult>();
            (ITargetBlock<NetworkDownloadSet> network, IDataflowBlock downloadBlockWithReporting, IReceivableSourceBlock<bool> status, IFileDownloader downloader) =
                GenerateDownloadWorkersFor(configuration, cancellationToken, downloadsResume);


            return new AppDownloadNetwork(network, downloadBlockWithReporting, status, downloader, _logger, downloadsResume);
        }

        /// <summary>
        /// Builds the same pipeline as the app variant; only the configuration type differs. In the
        /// stages that configuration makes the progress block publish nothing and makes existing
        /// files always be hash-checked.
        /// </summary>
        public IHealingDownloadNetwork GenerateNetworkWithoutReportingFor(HealingNetworkConfiguration configuration, CancellationToken cancellationToken)
        {
            var downloadsResume = new List<DownloadResult>();
            (ITargetBlock<NetworkDownloadSet> network, IDataflowBlock downloadBlockWithReporting, IReceivableSourceBlock<bool> status, IFileDownloader downloader) =
                GenerateDownloadWorkersFor(configuration, cancellationToken, downloadsResume);

            return new HealingDownloadNetwork(network, downloadBlockWithReporting, status, downloader, _logger, downloadsResume);
        }


        /// <summary>
        /// Only the downloader is disposed; a null network or a null downloader is ignored.
        /// </summary>
        public void ReleaseNetwork(IDownloadNetwork network)
        {
            network?.Downloader?.Dispose();
        }

        public DownloadNetworkFactory(
            IFileDownloaderFactory downloaderFactory,
            IFileSystemController fileSystem,
            IHashCalculator hashCalculator,
            IMessagePublisherFactory reporterFactory,
            ILogger logger,
            IProvideInTouchFolderContext inTouchFolderContextProvider)
        {
            _downloaderFactory = downloaderFactory;
            _fileSystem = fileSystem;
            _hashCalculator = hashCalculator;
            _reporterFactory = reporterFactory;
            _logger = logger;
            _inTouchFolderContextProvider = inTouchFolderContextProvider;
        }

        private (ITargetBlock<NetworkDownloadSet> downloadingNetwork,
            IDataflowBlock multipleStagesForDownloadWithReporting,
            IReceivableSourceBlock<bool> completeStatus,
            IFileDownloader downloader) GenerateDownloadWorkersFor<TNetworkConfiguration>(
            TNetworkConfiguration configuration,
            CancellationToken cancellationToken,
            ICollection<DownloadResult> downloadsResume)
            where TNetworkConfiguration : DownloadNetworkConfiguration
        {
            // Runs before any block or downloader is created, so a bad configuration leaves
            // nothing to release.
            ValidateNetworkConfigurations(configuration);

            // Linking to the caller's token means either an outside cancellation or an internal
            // Cancel() call stops every block built below, since each block is given this source's
            // token.
            CancellationTokenSource cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            IMessagePublisher reporter = _reporterFactory.GetOrCreateMessagePublisher(Broadcast.HostName);
            // One downloader serves both the first-pass and the retry stages, and it is returned
            // so ReleaseNetwork can dispose it.
            IFileDownloader downloader = _downloaderFactory.GenerateDownloader(configuration.CachePath);

            DataflowLinkOptions linkBlocksOptions = new DataflowLinkOptions { PropagateCompletion = true };

            // Starts unsignaled; the retry stage blocks on it until the first-pass download block
            // has finished.
            ManualResetEvent downloaderBlockCompleted = new ManualResetEvent(false);

            var downloadingNetwork = CreateNetworkExecutor(configuration, _inTouchFolderContextProvider, reporter, cancellation);

            var downloadInputBuffer = CreateBufferBefore<Download>(cancellation);
            var downloaderBlock = CreateDownloaderBlock(configuration, cancellation, downloader, downloadsResume);
            var defaultDownloaderErrorBlock = CreateDefaultErrorBlockFor<DownloadResult>(cancellation);

            var retryDownloadInputBuffer = CreateBufferBefore<DownloadResult>(cancellation);
            var retryDownloaderBlock = CreateRetryDownloaderBlock(downloaderBlockCompleted, configuration, cancellation, downloader, downloadsResume);
            var defaultRetryDownloaderErrorBlock = CreateDefaultErrorBlockFor<DownloadResult>(cancellation);

            var validationInputBuffer = CreateBufferBefore<DownloadResult>(cancellation);
            var validationBlock = CreateValidationBlock(cancellation);
            var defaultValidationErrorBlock = CreateDefaultErrorBlockFor<ValidationResult>(cancellation);
            var validationCompleteBuffer = CreateBufferBefore<ValidationResult>(cancellation);

            var persistenceBlock = CreatePersistenceBlock(cancellation);
            var defaultPersistenceErrorBlock = CreateDefaultErrorBlockFor<PersistenceResult>(cancellation);
            var validationPersistenceOutputBuffer = CreateBufferBefore<PersistenceResult>(cancellation);

            var downloadProgressInputBuffer = ReportDownloadProgressSyncBatchBlock(configuration.ProgressMessageBatchSize);
            var downloadProgressBlock = ReportDownloadProgressSyncBlock(configuration, reporter, cancellation);
            // Collects one true per reported progress batch and one false per item that failed at
            // any stage. Only the progress block propagates completion into it, so it completes
            // after every successful item has been reported.
            var endOfProgressBlock = new BufferBlock<bool>(new DataflowBlockOptions { CancellationToken = cancellation.Token });

            // Links made with linkBlocksOptions pass completion downstream, so completing the head
            // block drains and completes the chain behind it.
            downloadingNetwork.LinkTo(downloadInputBuffer, linkBlocksOptions);
            downloadInputBuffer.LinkTo(downloaderBlock, linkBlocksOptions);

            // This link deliberately carries no completion. The validation buffer is completed
            // only through the retry stage, so validation keeps accepting items until both
            // download passes are done. Dataflow offers each output to links in the order they
            // were made, and a link whose predicate rejects the item passes it on to the next
            // link.
            downloaderBlock.LinkTo(validationInputBuffer,
                downloadResult => downloadResult is AlreadyDownloaded or SuccessfulDownload);
            downloaderBlock.LinkTo(retryDownloadInputBuffer, linkBlocksOptions,
                downloadResult => downloadResult is FailedDownloadDueToCdnConnectivity);
            // This link has no predicate and comes last, so it catches FailedDownload and any
            // other result the two links above rejected.
            downloaderBlock.LinkTo(defaultDownloaderErrorBlock, linkBlocksOptions);
            // This continuation signals the retry block once first-pass downloading is over,
            // whether that block ran to completion, faulted or was cancelled. It is not tied to
            // any token, so it always runs.
            downloaderBlock.Completion.ContinueWith(_ => downloaderBlockCompleted.Set());
            // Error blocks feed the status buffer without passing completion. Otherwise the first
            // error block to finish would complete the status buffer while good items were still
            // in flight.
            defaultDownloaderErrorBlock.LinkTo(endOfProgressBlock);

            retryDownloadInputBuffer.LinkTo(retryDownloaderBlock, linkBlocksOptions);
            // Items that still fail on retry fall through to the next link. Completion of this
            // block is what completes the validation buffer.
            retryDownloaderBlock.LinkTo(validationInputBuffer, linkBlocksOptions,
                downloadResult => downloadResult is AlreadyDownloaded or SuccessfulDownload);
            retryDownloaderBlock.LinkTo(defaultRetryDownloaderErrorBlock, linkBlocksOptions);
            defaultRetryDownloaderErrorBlock.LinkTo(endOfProgressBlock);

            validationInputBuffer.LinkTo(validationBlock, linkBlocksOptions);
            // InvalidDownload, and anything else not listed, falls through to the validation error
            // block.
            validationBlock.LinkTo(validationCompleteBuffer, linkBlocksOptions,
                validationResult => validationResult is ValidDownload or NoNeedToValidateDownload);
            validationBlock.LinkTo(defaultValidationErrorBlock, linkBlocksOptions);
            defaultValidationErrorBlock.LinkTo(endOfProgressBlock);

            validationCompleteBuffer.LinkTo(persistenceBlock, linkBlocksOptions);
            // NotPersisted falls through to the persistence error block.
            persistenceBlock.LinkTo(validationPersistenceOutputBuffer, linkBlocksOptions,
                persistenceResult => persistenceResult is PersistedSuccessfully or AlreadyExists);
            persistenceBlock.LinkTo(defaultPersistenceErrorBlock, linkBlocksOptions);
            defaultPersistenceErrorBlock.LinkTo(endOfProgressBlock);

            // Only persisted or already existing files reach progress reporting, so the reported
            // byte count covers files actually on disk.
            validationPersistenceOutputBuffer.LinkTo(downloadProgressInputBuffer, linkBlocksOptions);
            downloadProgressInputBuffer.LinkTo(downloadProgressBlock, linkBlocksOptions);

            downloadProgressBlock.LinkTo(endOfProgressBlock, linkBlocksOptions);

            // The progress block is returned as the block whose completion marks the end of the
            // reporting stages.
            return (downloadingNetwork: downloadingNetwork,
                multipleStagesForDownloadWithReporting: downloadProgressBlock,
                completeStatus: endOfProgressBlock,
                downloader: downloader);
        }

        /// <summary>
        /// Turns each batch of stored files into one progress message. The running byte total lives
        /// in a captured local, so it grows across batches of a single network. For example, a
        /// first batch of files of 100, 200 and 300 bytes reports 600, and a next batch of 400
        /// bytes reports 1000.
        /// </summary>
        private static TransformBlock<PersistenceResult[], bool> ReportDownloadProgressSyncBlock(
            DownloadNetworkConfiguration configuration,
            IMessagePublisher reporter,
            CancellationTokenSource cancellation)
        {
            long accumulatedDownload = 0;
            return new TransformBlock<PersistenceResult[], bool>(
                payload =>
                {
                    // Forces a garbage collection once per batch, before publishing.
                    GC.Collect();
                    switch (configuration)
                    {
                        case AppNetworkConfiguration appConfiguration:
                            // Counts the manifest size of each file, not the length of the bytes
                            // downloaded. For files that already existed, this counts bytes that
                            // were not fetched.
                            var accumulatedDownloadStep = payload.Sum(download => download.File.FileSize);
                            accumulatedDownload += accumulatedDownloadStep;
                            // App id and total size are read from the first item, on the
                            // assumption that every item in the batch belongs to one set. Wait()
                            // blocks the worker until the message is published, so reporting
                            // applies back-pressure on the batch input.
                            reporter.PublishAsync(new InTouch.IPC.DTOs.OperationEvents.OperationStepProgress(
                                    payload.First().AppId,
                                    InTouch.IPC.DTOs.OperationEvents.OperationStepsEnum.Download,
                                    3,
                                    accumulatedDownload,
                                    payload.First().TotalDownloadSize,
                                    context: appConfiguration.Context,
                                    id: appConfiguration.Id))
                                .Wait();
                            break;
                        case HealingNetworkConfiguration _: break;
                        default: throw new NotSupportedException();
                    }

                    // Emits true even for healing networks, which publish nothing, so the status
                    // buffer still counts each batch.
                    return true;
                },
                new ExecutionDataflowBlockOptions
                {
                    MaxDegreeOfParallelism = _maxDegreeOfParallelism,
                    CancellationToken = cancellation.Token
                }
            );
        }

        /// <summary>
        /// Groups results into arrays of the configured size. On completion a BatchBlock emits what
        /// is left as a shorter batch: with a size of 10, 25 results give batches of 10, 10 and 5.
        /// </summary>
        private static BatchBlock<PersistenceResult> ReportDownloadProgressSyncBatchBlock(int downloadBatchSize)
        {
            return new BatchBlock<PersistenceResult>(downloadBatchSize);
        }

        /// <summary>
        /// Writes validated bytes to their target path and maps each outcome to a persistence
        /// result. Files that needed no validation count as already on disk.
        /// </summary>
        private TransformBlock<ValidationResult, PersistenceResult> CreatePersistenceBlock(
            CancellationTokenSource cancellation)
        {
            return new TransformBlock<ValidationResult, PersistenceResult>(
                payload =>
                {
                    // Once the network is cancelled, items still in flight are marked as not
                    // persisted rather than written.
                    if (cancellation.Token.IsCancellationRequested)
                    {
                        return new NotPersisted(payload);
                    }

                    switch (payload)
                    {
                        case NoNeedToValidateDownload:
                            return new AlreadyExists(payload);
                        case ValidDownload successfulPayload:
                            try
                            {
                                // Creates any missing folders for the target before writing the
                                // file.
                                _fileSystem.EnsureFilePathExistsAndCreate(new FileInfo(successfulPayload.TargetLocation));
                                _fileSystem.Create(successfulPayload.TargetLocation, successfulPayload.Bytes);
                            }
                            catch (System.IO.IOException exception)
                            {
                                _logger.Warn(
                                    $"Failed to persist file {successfulPayload.File.FileName} {successfulPayload.File.FileHash} to {successfulPayload.TargetLocation}: " +
                                    $"{exception.GetType()} {exception.Message}");
                                return new NotPersisted(payload);
                            }
                            catch (Exception exception)
                            {
                                if (!cancellation.IsCancellationRequested)
                                {
                                    _logger.Error(
                                        $"Failed to persist file {successfulPayload.File.FileName} {successfulPayload.File.FileHash} to {successfulPayload.TargetLocation}: " +
                                        $"{exception.GetType()} {exception.Message}");
                                    cancellation.Cancel();
                                }

                                return new NotPersisted(payload);
                            }
                            finally
                            {
                                // Runs whether the write succeeded or not, so the downloaded
                                // payload is flushed on every path out of the try.
                                successfulPayload.Flush();
                            }

                            return new PersistedSuccessfully(payload);
                        default:
                            // Reached only by a result type other than the two handled above.
                            throw new InvalidConstraintException("Cannot be here unless in on of the above states");
                    }
                },
                new ExecutionDataflowBlockOptions
                {
                    MaxDegreeOfParallelism = _maxDegreeOfParallelism,
                    CancellationToken = cancellation.Token
                }
            );
        }

        /// <summary>
        /// Checks each fresh download against its manifest entry. A file is accepted only when both
        /// its SHA hash and its byte length match. Files that were already present pass through
        /// without a check.
        /// </summary>
        private TransformBlock<DownloadResult, ValidationResult> CreateValidationBlock(
            CancellationTokenSource cancellation)
        {
            return new TransformBlock<DownloadResult, ValidationResult>(
                payload =>
                {
                    if (cancellation.Token.IsCancellationRequested)
                    {
                        return new InvalidDownload(payload);
                    }

                    switch (payload)
                    {
                        case AlreadyDownloaded:
                            return new NoNeedToValidateDownload(payload);
                        case SuccessfulDownload successfulPayload:
                            try
                            {
                                // A mismatch in either the hash or the size rejects the file. It
                                // goes to the validation error block and is not retried.
                                if ((_hashCalculator.ShaHash(successfulPayload.Bytes) != successfulPayload.File.FileHash)
                                    || (successfulPayload.Bytes.Length != successfulPayload.File.FileSize))
                                {
                                    return new InvalidDownload(payload);
                                }
                                else
                                {
                                    return new ValidDownload(successfulPayload);
                                }
                            }
                            catch (Exception exception)
                            {
                                // A failure while hashing is treated as fatal for the network; as
                                // in the other stages, only the first failing worker logs and
                                // cancels.
                                if (!cancellation.IsCancellationRequested)
                                {
                                    _logger.Error(
                                        $"Failed to validate file {successfulPayload.File.FileName} {successfulPayload.File.FileHash}: " +
                                        $"{exception.GetType()} {exception.Message}");
                                    cancellation.Cancel();
                                }

                                return new InvalidDownload(payload);
                            }
                        default:
                            throw new InvalidConstraintException("Cannot be here unless in on of the above states");
                    }
                },
                new ExecutionDataflowBlockOptions
                {
                    MaxDegreeOfParallelism = _maxDegreeOfParallelism,
                    CancellationToken = cancellation.Token
                }
            );
        }

        /// <summary>
        /// Turns any failed item into false for the status buffer. The local function is static, so
        /// each error block is a plain sink that captures no state.
        /// </summary>
        private static TransformBlock<T, bool> CreateDefaultErrorBlockFor<T>(
            CancellationTokenSource cancellation)
        {
            static bool Lambda(T _) => false;
            return new TransformBlock<T, bool>(Lambda,
                new ExecutionDataflowBlockOptions
                {
                    MaxDegreeOfParallelism = _maxDegreeOfParallelism,
                    CancellationToken = cancellation.Token
                });
        }

        /// <summary>
        /// First download pass. Besides the results from DownloadFileIfNotExists, a CDN
        /// connectivity failure becomes FailedDownloadDueToCdnConnectivity, which is routed to the
        /// retry stage. Any other exception cancels the network.
        /// </summary>
        private TransformBlock<Download, DownloadResult> CreateDownloaderBlock(
            DownloadNetworkConfiguration configuration,
            CancellationTokenSource cancellation,
            IFileDownloader downloader,
            ICollection<DownloadResult> downloadsResume)
        {
            return new TransformBlock<
                    Download,
                    DownloadResult>(
                    async download =>
                    {
                        // After cancellation, queued items are recorded as failed without touching
                        // the network or the disk.
                        if (cancellation.Token.IsCancellationRequested)
                        {
                            return CreateAndReturn<FailedDownload>(downloadsResume, download);
                        }

                        try
                        {
                            return await DownloadFileIfNotExists(configuration, cancellation, downloader, download, downloadsResume);
                        }
                        catch (DownloadFailedDueToCdnConnectivityException)
                        {
                            _logger.Warn($"Failed to download file {download.File.FileName} {download.File.FileHash}: " +
                                $"InternalServerError at CDN a retry will be scheduled");
                            return CreateAndReturn<FailedDownloadDueToCdnConnectivity>(downloadsResume, download);
                        }
                        catch (Exception exception)
                        {
                            if (!cancellation.IsCancellationRequested)
                            {
                                _logger.Debug($"Failed to download file {download.File.FileName} {download.File.FileHash}: " +
                                    $"{exception.GetType()} {exception.Message}");
                                cancellation.Cancel();
                            }

                            return CreateAndReturn<FailedDownload>(downloadsResume, download);
                        }
                    },
                    new ExecutionDataflowBlockOptions
                    {
                        MaxDegreeOfParallelism = _maxDegreeOfParallelism,
                        CancellationToken = cancellation.Token
                    }
                );
        }

        /// <summary>
        /// Second and last download attempt for items that failed because of CDN connectivity. Any
        /// exception here, including another connectivity failure, cancels the whole network.
        /// </summary>
        private TransformBlock<DownloadResult, DownloadResult> CreateRetryDownloaderBlock(
            WaitHandle downloaderBlockCompleted,
            DownloadNetworkConfiguration configuration,
            CancellationTokenSource cancellation,
            IFileDownloader downloader,
            ICollection<DownloadResult> downloadsResume)
        {
            return new TransformBlock<
                DownloadResult,
                DownloadResult>(
                async download =>
                {
                    if (cancellation.Token.IsCancellationRequested)
                    {
                        return CreateAndReturn<FailedDownload>(downloadsResume, download);
                    }

                    try
                    {
                        // Passing the wait handle makes DownloadFileIfNotExists hold the retry
                        // until the first pass is over.
                        return await DownloadFileIfNotExists(configuration, cancellation, downloader, download, downloadsResume, downloaderBlockCompleted);
                    }
                    catch (Exception exception)
                    {
                        if (!cancellation.IsCancellationRequested)
                        {
                            _logger.Debug($"Failed to download file" +
                                $" {download.File.FileName} {download.File.FileHash} (retry after InternalServerError at CDN):" +
                                $" {exception.GetType()} {exception.Message}");
                            cancellation.Cancel();
                        }

                        return CreateAndReturn<FailedDownload>(downloadsResume, download);
                    }
                },
                new ExecutionDataflowBlockOptions
                {
                    MaxDegreeOfParallelism = _maxDegreeOfParallelism,
                    CancellationToken = cancellation.Token
                }
            );
        }

        /// <summary>
        /// Creates the result through reflection, using the constructor that takes the download, or
        /// the download and the bytes when bytes are given. Each result type used here therefore
        /// needs a matching constructor.
        /// </summary>
        private static T CreateAndReturn<T>(ICollection<DownloadResult> downloadsResume, Download download, IEnumerable bytes = null)
                                    where T : DownloadResult
        {
            T downloadResult = bytes == null ? (T)Activator.CreateInstance(typeof(T), download) : (T)Activator.CreateInstance(typeof(T), download, bytes);
            // Every result is recorded here. Because of the earlier casts, a Download that reaches
            // the retry block is itself a DownloadResult.
            // The stages run in parallel, so additions to the shared list are serialized.
            lock (downloadsResume)
            {
                downloadsResume.Add(downloadResult);
            }

            return downloadResult;
        }

        /// <summary>
        /// Returns AlreadyDownloaded when an existing file is accepted. Otherwise it deletes any
        /// stale copy, applies the retry wait for CDN failures, then fetches the bytes and returns
        /// SuccessfulDownload. Exceptions from the download are left to the calling stage.
        /// </summary>
        private async Task<DownloadResult> DownloadFileIfNotExists(
            DownloadNetworkConfiguration configuration,
            CancellationTokenSource cancellation,
            IFileDownloader downloader,
            Download download,
            ICollection<DownloadResult> downloadsResume,
            WaitHandle downloaderBlockCompleted = null)
        {
            if (_fileSystem.FileExists(download.TargetLocation))
            {
                switch (configuration)
                {
                    // Case order matters. An app network in the ProductionMirror context has an
                    // existing file hash-checked, while any other app context accepts an existing
                    // file unchecked through the next case.
                    case AppNetworkConfiguration appConfiguration
                    when appConfiguration.Context == InTouch.DTO.OperationContext.ProductionMirror:

                        if (IsAlreadyDownloaded(download.TargetLocation, download.File.FileHash))
                        {
                            return CreateAndReturn<AlreadyDownloaded>(downloadsResume, download);
                        }

                        break;
                    case AppNetworkConfiguration _:
                        return CreateAndReturn<AlreadyDownloaded>(downloadsResume, download);
                    case HealingNetworkConfiguration _:

                        // Healing networks always re-hash existing files, so a corrupted copy is
                        // replaced.
                        if (IsAlreadyDownloaded(download.TargetLocation, download.File.FileHash))
                        {
                            return CreateAndReturn<AlreadyDownloaded>(downloadsResume, download);
                        }

                        break;
                    default:
                        throw new NotSupportedException();
                }

                // Reached only when an existing file failed its hash check; it is removed before
                // it is downloaded again.
                _fileSystem.DeleteFile(download.TargetLocation);
            }

            if (download is FailedDownloadDueToCdnConnectivity)
            {
                // Enforces a five-minute gap from the failed attempt. For example, a failure two
                // minutes ago leaves a three-minute delay, and a failure six minutes ago gives a
                // negative time with no delay.
                TimeSpan timeElapsed = DateTimeOffset.Now - ((FailedDownloadDueToCdnConnectivity)download).LastTryDate;
                TimeSpan timeLeftBeforeRetry = TimeSpan.FromMinutes(5) - timeElapsed;
                if (timeLeftBeforeRetry.TotalSeconds > 0.0d)
                {
                    await Task.Delay(timeLeftBeforeRetry);
                }

                // Blocks this worker thread until the first-pass block has completed. A retry
                // therefore never overlaps first-pass downloads, even after its delay has passed.
                downloaderBlockCompleted.WaitOne();
            }

            // The linked token lets a cancellation anywhere in the network stop downloads already
            // in progress.
            byte[] bytes = await downloader.Download(download.Url, cancellation.Token);

            return CreateAndReturn<SuccessfulDownload>(downloadsResume, download, bytes);
        }

        private static BufferBlock<T> CreateBufferBefore<T>(CancellationTokenSource cancellation)
        {
            return new BufferBlock<T>(new DataflowBlockOptions
            {
                CancellationToken = cancellation.Token
            });
        }

        /// <summary>
        /// Head of the pipeline: for each set it sums the manifest file sizes and, for app
        /// networks, publishes a zero-progress message with that total before the files are
        /// released. It then yields one Download per file, each carrying the shared cancellation
        /// source and the total size. Select is lazy, so the Download objects are created as the
        /// block enumerates them.
        /// </summary>
        private static TransformManyBlock<NetworkDownloadSet, Download> CreateNetworkExecutor<T>(
            T networkConfiguration,
            IProvideInTouchFolderContext inTouchFolderContext,
            IMessagePublisher reporter,
            CancellationTokenSource cancellation)
            where T : DownloadNetworkConfiguration
        {
            return new TransformManyBlock<NetworkDownloadSet, Download>(
                downloadSet =>
                {
                    long totalDownloadSize = downloadSet.Files.Sum(download => download.FileSize);

                    switch (networkConfiguration)
                    {
                        case AppNetworkConfiguration appConfiguration:
                            reporter.PublishAsync(new InTouch.IPC.DTOs.OperationEvents.OperationStepProgress(
                                    appConfiguration.App,
                                    InTouch.IPC.DTOs.OperationEvents.OperationStepsEnum.Download,
                                    3,
                                    0,
                                    totalDownloadSize,
                                    context: appConfiguration.Context,
                                    id: appConfiguration.Id))
                                .Wait();

                            return downloadSet.Files.Select(file => new Download(file, cancellation, appConfiguration.App, totalDownloadSize, inTouchFolderContext));
                        // Healing downloads carry a null app and publish no starting progress.
                        case HealingNetworkConfiguration _: return downloadSet.Files.Select(file => new Download(file, cancellation, null, totalDownloadSize, inTouchFolderContext));
                        default: throw new NotSupportedException();
                    }
                },
                new ExecutionDataflowBlockOptions
                {
                    MaxDegreeOfParallelism = 1, //We only download 1 NetworkDownloadSet at a time
                    CancellationToken = cancellation.Token
                });
        }

        /// <summary>
        /// Rejects a null configuration and a non-positive batch size before any block is built.
        /// BatchBlock itself refuses a batch size below one.
        /// </summary>
        private static void ValidateNetworkConfigurations(DownloadNetworkConfiguration networkConfiguration)
        {
            if (networkConfiguration == null)
            {
                throw new ArgumentNullException(nameof(networkConfiguration));
            }

            if (networkConfiguration.ProgressMessageBatchSize <= 0)
            {
                throw new InvalidOperationException("Progress Batch size must be greater than zero");
            }
        }

        /// <summary>
        /// Nothing to release here, because downloaders are released per network through
        /// ReleaseNetwork.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Re-hashes the whole file from disk and compares the hash with the manifest value using
        /// ordinal string equality.
        /// </summary>
        private bool IsAlreadyDownloaded(string location, string hash) => _hashCalculator.ShaHashFromFile(location) == hash;
    }
}
