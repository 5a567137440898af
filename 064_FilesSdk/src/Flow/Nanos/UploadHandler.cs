/*
 * Turns each UploadCommand into queued upload work, and rejects an operation id already present in
 * the OperationsTable. Otherwise every local file must exist; each one is hashed and given a
 * storage name. The files are then added to the FilesQueue under their hashes, and one Operation
 * holding the command's cancellation source and the size of each distinct hash is recorded. A
 * duplicate id or a missing file is reported through NotifyOperationFailure as an
 * OperationFailure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Commands;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Files.Sdk.Services;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using static Flow.Reactive.Services.NanoExtensions;

namespace Files.Sdk.Flow.Nanos
{
    internal class UploadHandler: HandlerNano<UploadCommand>
    {
        private readonly IHashCalculator _hashCalculator;

        public UploadHandler(IHashCalculator hashCalculator)
        {
            _hashCalculator = hashCalculator;
        }

        public override IObservable<Unit> Connect()
        {
            // Each payload pairs the command with the OperationsTable read for it, so the
            // duplicate check happens before anything is hashed or queued.
            return Handle
                .AndQuery<UploadCommand, OperationsTable>(this)
                .Select(payload => (exists: payload.Item2.ContainsKey(payload.Item1.OperationId), command: payload.Item1))
                .MergeSelect(payload => payload.exists
                    ? NotifyOperationFailure(payload.command.OperationId, payload.command.CommandId, FailureType.OperationAlreadyExists, $"Upload '{payload.command.OperationId}' failed, duplicated OperationId")
                    : ProcessUploadOperation(payload.command)
                );
        }

        private IObservable<Unit> ProcessUploadOperation(UploadCommand command)
        {
            // ToList forces every file through the selector, so existing files are hashed even
            // when another file in the same command is missing.
            var files = command.Files.
                Select(
                    file =>
                    {
                        var localFile = new FileInfo(file.LocalFileFullPath);
                        if (!localFile.Exists)
                            return null;

                        return CreateUploadQueueFile(file, localFile, command);
                    })
                .ToList();

            // One missing file fails the whole command and nothing is queued. An empty file list
            // passes All and reaches the upsert with no files.
            if (files.All(r => r != null))
            {
                return UpsertUploadOperation(files);
            }

            return NotifyOperationFailure(command.OperationId, command.CommandId, FailureType.FileNotFound, $"Upload '{command.OperationId}' failed due to missing files");
        }

        private IObservable<Unit> NotifyOperationFailure(string operationId, string commandId, FailureType failureType, string errorMessage)
        {
            return Observable
                .Return(Unit.Default)
                .Notify(
                    this,
                    _ => new OperationFailure(errorMessage, failureType, nameof(UploadHandler),operationId,commandId));
        }

        private IObservable<Unit> UpsertUploadOperation(List<UploadQueueFile> files)
        {
            // For each file, its hash's list is fetched from FilesQueue or started when absent,
            // and the file is appended. All changed entries are then written back in one
            // UpdateMultiple call. For example, if H1 already has one entry, new files H1 and H2
            // write back H1 with two entries and H2 with one.
            var updateFiles = Observable
                .Return(files)
                .UpdateAnd<ICollection<UploadQueueFile>, FilesQueue>(
                    this,
                    (operationFiles, filesQueue) =>
                    {
                        var updatedFiles = operationFiles
                            .Select(
                                file =>
                                {
                                    var hashOperations = filesQueue.GetData(file.Hash) ?? new List<QueueFile>();
                                    hashOperations.Add(file);

                                    return (file.Hash, hashOperations);
                                })
                            .ToList();

                        filesQueue.UpdateMultiple(updatedFiles);
                    }
                )
                .Select(_ => Unit.Default);


            var updateOperation = Observable
                .Return(files)
                .Where(operationFiles => operationFiles.Count > 0)
                .Select(operationFiles =>
                {
                    // All files come from one command, so the first carries the operation id and
                    // token shared by all. An empty list is filtered out above.
                    var file = operationFiles.First();

                    // Identical files share a hash and a size, so they are grouped into one entry.
                    return (file.OperationId, file.CancellationToken, operationFiles.GroupBy(f => f.Hash).ToDictionary(g => g.Key, g => g.First().Size));
                })
                .Update<(string operationId, CancellationTokenSource cancellationToken, Dictionary<string, long> filesSize), OperationsTable>(
                    this,
                    (payload, operationsQueue) =>
                    {
                        // An operation already in the table is never overwritten here, whatever
                        // Connect saw earlier.
                        if (operationsQueue.ContainsKey(payload.operationId))
                            return;

                        // For three files where two share hash H of 10 bytes and one has hash K of
                        // 5 bytes, the Operation gets {H: 10, K: 5}.
                        operationsQueue.UpdateOrInsert(payload.operationId,
                            new Operation(payload.cancellationToken, payload.filesSize));
                    }
                )
                .Select(_ => Unit.Default);

            return Observable.Merge(
                updateOperation,
                updateFiles
            );
        }

        private UploadQueueFile CreateUploadQueueFile(UploadFile file, FileInfo fileInfo, UploadCommand cmd)
        {
            // The SHA serves both as the queue key and as the fallback name, so it is computed
            // first.
            var fileSha = _hashCalculator.ShaFromFile(file.LocalFileFullPath);
            string fileName;

            // Original uses the local file name, Override uses the caller's StorageNameOverride,
            // and any other strategy uses the file's SHA.
            switch (file.NameStrategy)
            {
                case UploadFileNameStrategy.Original:
                    fileName = fileInfo.Name;
                    break;
                case UploadFileNameStrategy.Override:
                    fileName = file.StorageNameOverride;
                    break;
                default:
                    fileName = fileSha;
                    break;
            }

            // Size comes from the file on disk, not from the request, and every file shares the
            // command's cancellation source.
            return new UploadQueueFile(fileSha, fileName, file.StoreRelativePath, fileInfo.Length, file.Extension, file.Version, cmd.OperationId, cmd.Context, file.LocalFileFullPath, cmd.CancellationTokenSource);
        }
    }
}
