/*
 * Turns each download-by-hash command into queued work: it pairs the command with the operations
 * table, rejects a reused OperationId, and splits the command's hashes into those already on disk
 * and those to fetch. Hashes found in the store path or cache become cache entries sized from the
 * local file system. The rest are looked up through the files service by context to become
 * download entries. The combined list is written into both the operations table (one entry per
 * operation, hash to size) and the files queue (entries listed under each hash). Any error while
 * building the list, or a duplicate id, is sent out as an OperationFailure notification, so the
 * command stream keeps running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using Files.Api.Contracts.V1.Files.Queries.GetFileByContextAndHash;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Commands;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Files.Api.Sdk;
using Files.Sdk.Services;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;
using Flow.Reactive.Services;
using static Flow.Reactive.Services.NanoExtensions;

namespace Files.Sdk.Flow.Nanos
{
    /// <summary>
    /// Holds only injected services; all per-command state lives in the OperationsTable and
    /// FilesQueue that it updates.
    /// </summary>
    class DownloadByHashHandler: HandlerNano<DownloadByHashCommand>
    {
        private readonly IFilesSdkClient _filesSdkClient;
        private readonly ISchedulerProvider _schedulerProvider;
        private readonly IFileChecker _fileChecker;
        private readonly IFileSystemManager _fileSystemManager;
        private readonly IPathFactory _pathFactory;

        public DownloadByHashHandler(IFilesSdkClient filesSdkClient,
            ISchedulerProvider schedulerProvider,
            IFileChecker fileChecker,
            IFileSystemManager fileSystemManager,
            IPathFactory pathFactory)
        {
            _filesSdkClient = filesSdkClient;
            _schedulerProvider = schedulerProvider;
            _fileChecker = fileChecker;
            _fileSystemManager = fileSystemManager;
            _pathFactory = pathFactory;
        }

        /// <summary>
        /// Each command passes through a duplicate check, then a list build, then either the table
        /// upserts or a failure notice, and emits the Units those steps produce.
        /// </summary>
        public override IObservable<Unit> Connect()
        {
            return Handle
                .AndQuery<DownloadByHashCommand, OperationsTable>(this)
                .Select(payload =>
                {
                    var (command, operations) = payload;
                    // The check uses the table paired with this command, so it only sees
                    // operations upserted before the command arrived.
                    return (operations.ContainsKey(command.OperationId), command);
                })
                .MergeSelect(payload =>
                {
                    var (operationAlreadyExists, command) = payload;

                    // Errors from the list build are caught just below and turned into a tuple
                    // with an empty list, so a failed API call or unknown hash becomes an
                    // UnableToLoadFileDetails failure and does not end Connect.
                    if (!operationAlreadyExists)
                    {
                        return DownloadStrategySelector(command)
                            .Select(filesDetailsTuple => (filesDetailsTuple.operationId, filesDetailsTuple.commandId, filesDetailsTuple.files, error: (Exception) null))
                            .Catch<(string operationId, string commandId, List<QueueFile> files, Exception error), Exception>(ex =>
                                Observable.Return((operationId: command.OperationId, command.CommandId, files: new List<QueueFile>(), ex)))
                            .MergeSelect(filesDetailsTuple => filesDetailsTuple.error == null ?
                                UpsertDownloadOperation(filesDetailsTuple) :
                                NotifyOperationFailure(filesDetailsTuple.operationId, filesDetailsTuple.commandId, FailureType.UnableToLoadFileDetails, $"Download '{filesDetailsTuple.operationId}' failed while loading files data: {filesDetailsTuple.error.Message}"));
                    }

                    // A duplicate changes neither table; the operation already stored keeps its
                    // files and token.
                    return NotifyOperationFailure(command.OperationId, command.CommandId, FailureType.OperationAlreadyExists, $"Download '{command.OperationId}' failed, duplicated OperationId");
                });
        }

        /// <summary>
        /// Runs two independent table updates and merges their Units. The operation entry is keyed
        /// by the operation id and holds a hash-to-size map. In the files queue each file is
        /// appended under its hash, so two operations that want the same hash share one key. For
        /// example, entries a(10), a(10), b(5) give the map {a: 10, b: 5}.
        /// </summary>
        private IObservable<Unit> UpsertDownloadOperation((string, string, List<QueueFile>, Exception) filesDetailsTuple)
        {
            var upsertOperationsQueue = Observable
                .Return(filesDetailsTuple.Item3)
                .Where(operationFiles => operationFiles.Any())
                .Select(operationFiles =>
                {
                    // An empty list has no file entry to take the id and token from, so a command
                    // whose hashes all end up with no file entries is not upserted here.
                    var operationId = operationFiles.First().OperationId;
                    // Every entry is built with the command's CancellationToken, so the first
                    // entry's token stands for the whole operation.
                    var cancellationToken = operationFiles.First().CancellationToken;
                    // A hash that appears twice in one operation is counted once.
                    var operationFilesByHash = operationFiles.GroupBy(f => f.Hash).ToDictionary(g => g.Key, g => g.First().Size);

                    return (operationId, cancellationToken, operationFilesByHash);
                })
                .Update<(string operationId, CancellationTokenSource cancellationToken, Dictionary<string, long> operationFilesByHash), OperationsTable>(this, (payload, operationsQueue) =>
                {
                    var (operationId, cancellationToken, operationFilesByHash) = payload;

                    // Checked again because the list build is asynchronous, so another command
                    // with the same id may already have been stored. The first one stored wins.
                    if (operationsQueue.ContainsKey(operationId))
                    {
                        return;
                    }

                    operationsQueue.UpdateOrInsert(operationId, new Operation(cancellationToken, operationFilesByHash));
                });

            var upsertFilesQueue = Observable.Return<IReadOnlyCollection<QueueFile>>(filesDetailsTuple.Item3)
                .Update<IReadOnlyCollection<QueueFile>, FilesQueue>(this, (files, filesQueue) =>
                {
                    // Each file is appended to the list already held for its hash, or to a new
                    // list when the hash has none.
                    var filesOrganized = files.ToList().Select(file =>
                        {
                            var existingFileData = filesQueue.GetData(file.Hash) ??
                                                   new List<QueueFile>();
                            existingFileData.Add(file);

                            return (file.Hash, existingFileData);
                        })
                        .ToList();

                    // All hash and list pairs are written back in one call.
                    filesQueue.UpdateMultiple(filesOrganized);
                });

            return Observable.Merge(upsertOperationsQueue, upsertFilesQueue);
        }

        /// <summary>
        /// Hashes found in the store path or in the cache go to the cache queue, and the rest go to
        /// the download queue. Because Partition shares one subscription, each hash is checked
        /// once. For example, with [a, b, c] and only a on disk, the result is the cache entry for
        /// a, followed by the download entries for b and c in the order the service returns them.
        /// </summary>
        private IObservable<(string operationId, string commandId, List<QueueFile> files)> DownloadStrategySelector(DownloadByHashCommand command)
        {
            var (existing, missing) = command.Files.ToObservable()
                .Partition(hash => _fileChecker.ExistsOnStorePathByHash(hash, command.LocalStorePath) ||
                                   _fileChecker.ExistsOnCacheByHash(hash, command.LocalCacheRootPath));

            var storedOnLocalCacheFiles = CreateCacheFilesQueue(command, existing.ToList());
            var missingFilesToDownload = CreateDownloadFilesQueue(command, missing.ToList());

            // Each side emits exactly one list, so CombineLatest yields one tuple. An error on
            // either side fails it as a whole.
            return Observable.CombineLatest(storedOnLocalCacheFiles, missingFilesToDownload, (cashed, download) =>
                (command.OperationId, command.CommandId, cashed.Concat(download).ToList()));
        }

        /// <summary>
        /// Makes at most one service call per list. An empty list returns an empty result without
        /// calling the service.
        /// </summary>
        private IObservable<IList<QueueFile>> CreateDownloadFilesQueue(DownloadByHashCommand command,
            IObservable<IList<string>> files)
        {
            return files.MergeSelect(f =>
            {
                if (!f.Any())
                {
                    return Observable.Return(new List<QueueFile>());
                }

                var getFilesRequest = new GetFilesByContextAndHashesQueryApi { Hashes = f.ToList() };
                
                return _filesSdkClient.FilesContext.GetFilesByContextAndHashesAsync(command.Context, getFilesRequest)
                    .ToObservable()
                    .ObserveOn(_schedulerProvider.ThreadPool)
                    .Select(apiResponse =>
                    {
                        // A non-success response becomes an exception that carries the service's
                        // error message.
                        if (!apiResponse.IsSuccessStatusCode)
                        {
                            throw new Exception(apiResponse.Error.Message);
                        }
                        // A requested hash the service does not know fails the lookup like a failed
                        // call, so the operation is not left waiting for a file that never comes.
                        var unknownHashes = f.Except(apiResponse.Content.Select(file => file.Hash)).ToList();
                        if (unknownHashes.Any())
                        {
                            throw new Exception($"Files not found: {string.Join(", ", unknownHashes)}");
                        }
                        // Name, relative path and size come from the service. Both the store path
                        // and the cache path are derived from the hash.
                        return apiResponse.Content.Select(file =>
                                (QueueFile)(new DownloadQueueFile
                                (
                                    file.Hash,
                                    file.Name,
                                    file.RelativePath,
                                    file.SizeInBytes,
                                    command.OperationId,
                                    _pathFactory.CreateStoreFullPathByHash(file.Hash, command.LocalStorePath),
                                    command.Context,
                                    _pathFactory.CreateCacheFullPathByHash(file.Hash, command.LocalCacheRootPath),
                                    command.CancellationToken
                                )))
                            .ToList();
                    });
            });
        }

        /// <summary>
        /// Reads only the local disk. Each hash becomes a cache entry whose source is the store
        /// path and whose target is the cache path.
        /// </summary>
        private IObservable<IList<QueueFile>> CreateCacheFilesQueue(DownloadByHashCommand command, IObservable<IList<string>> files)
        {
            return files.Select(o =>
                o.Select(hash =>
                    {
                        var sourcePath = _pathFactory.CreateStoreFullPathByHash(hash, command.LocalStorePath);
                        var targetPath = _pathFactory.CreateCacheFullPathByHash(hash, command.LocalCacheRootPath);
                        // The cache copy's size is used when it exists; otherwise the store copy's
                        // size is used. This assumes the hash was found in at least one of them by
                        // the earlier check.
                        var size = _fileSystemManager.Exists(targetPath)
                            ? _fileSystemManager.GetSize(targetPath)
                            : _fileSystemManager.GetSize(sourcePath);

                        return (QueueFile)new CacheQueueFile(
                            hash,
                            size,
                            command.OperationId,
                            sourcePath,
                            command.Context,
                            targetPath,
                            command.CancellationToken
                        );
                    })
                    .ToList()
            );
        }

        /// <summary>
        /// Emits a single Unit along with an OperationFailure that carries the failure type, this
        /// handler's name, and both ids, so the failure can be matched to its operation and
        /// command.
        /// </summary>
        private IObservable<Unit> NotifyOperationFailure(string operationId, string commandId, FailureType failureType, string message)
        {
            return Observable.Return(Unit.Default)
                .Notify(this, _ => new OperationFailure(message, failureType, nameof(DownloadByHashHandler), operationId, commandId));
        }
    }
}
