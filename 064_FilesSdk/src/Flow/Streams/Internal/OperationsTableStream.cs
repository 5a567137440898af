/*
 * Persisted table of operations keyed by operation id, updated as files finish or operations are
 * canceled. Each Register method walks the given ids, skips ids with no entry or whose operation
 * is no longer Running, changes the matching operations, and writes all changed ones back in a
 * single UpdateMultiple call. Status only moves out of Running, so Successful, Faulted and
 * Canceled are final once set.
 */
using System.Collections.Generic;
using System.Linq;
using Files.Sdk.Domain;
using Flow.Reactive.Streams.Persisted;
using Flow.Reactive.Streams.Persisted.Table;

namespace Files.Sdk.Flow.Streams.Internal
{
    internal class OperationsTableStream : PersistedStream<OperationsTable>
    {
        public override OperationsTable InitialState => new OperationsTable();
    }


    internal class OperationsTable : TablePersistedData<string, Operation>
    {
        public void RegisterFileFinishedWithSuccess(IReadOnlyCollection<string> operationIds, string hash, long size)
        {
            var listToUpdate = new List<(string key, Operation data)>();
            foreach (var operationId in operationIds)
            {
                if (!TryGetData(operationId, out var operationToUpdate) || operationToUpdate.Status != OperationStatus.Running)
                {
                    continue;
                }

                // A file counts only for operations that list its hash in FilesSizeByHash; the
                // other ids in the collection are left untouched.
                if (operationToUpdate.FilesSizeByHash.Keys.ToList().All(fileHash => fileHash != hash))
                {
                    continue;
                }

                // A hash already recorded as finished is skipped, so reporting the same file twice
                // does not inflate the finished count.
                if (operationToUpdate.FinishedFilesSizeByHash.Keys.ToList().Any(fileHash => fileHash == hash))
                {
                    continue;
                }

                operationToUpdate.FinishedFilesSizeByHash.TryAdd(hash, size);

                // Completion compares counts: an operation with three hashes becomes Successful
                // when the third distinct hash is recorded.
                if (operationToUpdate.FilesSizeByHash.Count == operationToUpdate.FinishedFilesSizeByHash.Count)
                {
                    UpdateStatus(operationToUpdate, OperationStatus.Successful);
                }
                
                listToUpdate.Add((operationId, operationToUpdate));
            }

            UpdateMultiple(listToUpdate);
        }

        public void RegisterFileFinishedWithFailure(IReadOnlyCollection<string> operationIds, QueueFile file, Error fileError)
        {
            var listToUpdate = new List<(string key, Operation data)>();

            foreach (var operationId in operationIds)
            {
                if (!TryGetData(operationId, out var operationToUpdate) || operationToUpdate.Status != OperationStatus.Running)
                {
                    continue;
                }

                if (operationToUpdate.FilesSizeByHash.Keys.ToList().All(hash => hash != file.Hash))
                {
                    continue;
                }
                
                // Only the first failing file and its error are recorded for each operation.
                if (operationToUpdate.FailedFile != null)
                {
                    continue;
                }

                operationToUpdate.FailedFile = file;
                operationToUpdate.FileError = fileError;
                UpdateStatus(operationToUpdate, OperationStatus.Faulted);
                listToUpdate.Add((operationId, operationToUpdate));

            }

            UpdateMultiple(listToUpdate);
        }

        public void RegisterOperationsCanceled(IReadOnlyCollection<string> operationIds)
        {
            var listToUpdate = new List<(string key, Operation data)>();

            foreach (var operationId in operationIds)
            {
                if (!TryGetData(operationId, out var operationToUpdate) || operationToUpdate.Status != OperationStatus.Running)
                {
                    continue;
                }

                UpdateStatus(operationToUpdate, OperationStatus.Canceled);
                listToUpdate.Add((operationId, operationToUpdate));

            }
            UpdateMultiple(listToUpdate);
        }

        /// <summary>
        /// Guard that keeps a terminal status from being overwritten, even though every caller
        /// shown already checks for Running.
        /// </summary>
        private void UpdateStatus(Operation operation, OperationStatus status)
        {
            if (operation.Status != OperationStatus.Running)
                return;
            operation.Status = status;
        }
    }
}
