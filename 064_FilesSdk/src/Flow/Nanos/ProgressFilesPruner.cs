/*
 * Prunes FilesQueue entries once an OperationProgress shows that every operation sharing a file
 * has finished it. For each reported hash, GetOperationsRelatedToFile finds the reporting
 * operation's queued entry and the other operations queued for the same hash and direction. The
 * OperationsTable is then queried, and AreOperationsInconsistent checks whether any of those
 * operations lacks the hash among its finished files. A consistent file is removed from the queue
 * for its direction; an inconsistent one instead triggers a FileFinished notification for that
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;

namespace Files.Sdk.Flow.Nanos
{
    internal class ProgressFilesPruner : EventListenerNano<OperationProgress>
    {
        private readonly ISchedulerProvider _schedulerProvider;
    
        public ProgressFilesPruner(ISchedulerProvider schedulerProvider)
        {
            _schedulerProvider = schedulerProvider;
        }
    
        public override IObservable<Unit> Connect()
        {
            return ListenAndQuery<FilesQueue>()
                .ObserveOn(_schedulerProvider.ThreadPool)
                .SelectMany(GetOperationsRelatedToFile)
                .AndQuery<(QueueFile, IReadOnlyCollection<string>), OperationsTable>(this)
                .Select(payload => (payload.Item1.Item1, AreOperationsInconsistent(payload).Any(x => x)))
                .MergeSelect(payload => payload.Item2 ? 
                    SendNotificationToFixOperationInconsistent(payload)
                    : PruneFile(payload));
        }
    
        private IObservable<Unit> PruneFile((QueueFile, bool) payload)
        {
            return Observable
                .Return(payload.Item1)
                .Update<QueueFile, FilesQueue>(this, (terminatedFile, filesQueue) =>
                {
                    // A hash no longer in the queue is left as it is.
                    if(!filesQueue.TryGetData(terminatedFile.Hash, out var files))
                        return;

                    // Entries of the other directions (an upload and a download of one hash) stay queued.
                    var otherDirections = files.Where(f => f.Direction != terminatedFile.Direction).ToList();
                    if(otherDirections.Any())
                        filesQueue.UpdateOrInsert(terminatedFile.Hash, otherDirections);
                    else
                        filesQueue.Remove(terminatedFile.Hash);
                });
        }
    
        /// <summary>
        /// Sends a FileFinished for the file with a new FileFinishedResult instead of pruning, so
        /// the queue is not changed on this path.
        /// </summary>
        private IObservable<Unit> SendNotificationToFixOperationInconsistent((QueueFile, bool) payload)
        {
            return Observable
                .Return(payload.Item1)
                .Notify(this, file => new FileFinished(file, new FileFinishedResult()));
        }
    
        private static IReadOnlyCollection<(QueueFile, IReadOnlyCollection<string>)> GetOperationsRelatedToFile(
            (OperationProgress, FilesQueue) payload)
        {
            return payload.Item1.FilesHash.Select(hash =>
                {
                    if(!payload.Item2.TryGetData(hash, out var filesWithSameHashList))
                        return (null, null);
    
                    // The reporting operation's own entry stands for the file; only the other
                    // operations of its direction are checked against it.
                    var file = filesWithSameHashList.FirstOrDefault(f => f.OperationId == payload.Item1.OperationId);
                    if(file == null)
                        return (null, null);

                    return (file,
                        (IReadOnlyCollection<string>) filesWithSameHashList
                            .Where(f => f.Direction == file.Direction)
                            .Select(op => op.OperationId)
                            .Where(id => id != payload.Item1.OperationId)
                            .ToList());
                })
                .Where(fileTuple => fileTuple.Item1 != null)
                .ToList();
        }
    
        private static IReadOnlyCollection<bool> AreOperationsInconsistent(
            ((QueueFile, IReadOnlyCollection<string>), OperationsTable) payload)
        {
            return payload
                .Item1
                .Item2
                .Select(opId => payload.Item2.GetData(opId))
                .Where(op => op != null)
                .Select(op => op.FinishedFilesSizeByHash.Keys.All(k => k != payload.Item1.Item1.Hash))
                .ToList();
        }
    }
}
