/*
 * Turns OperationsTable updates into OperationProgress notifications that list only the file
 * hashes each operation has finished since its previous update. Updated operations that are in
 * progress or successful are emitted one by one and grouped by id. Scan then diffs each snapshot
 * of finished hashes against the one before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;
using Flow.Rx.Extensions.Schedulers;

namespace Files.Sdk.Flow.Nanos
{
    internal class ProgressReporter : QueryNano<OperationsTable>
    {
        private readonly ISchedulerProvider _schedulerProvider;
    
        public ProgressReporter(ISchedulerProvider schedulerProvider)
        {
            _schedulerProvider = schedulerProvider;
        }
    
        public override IObservable<Unit> Connect()
        {
            return Query
                .ObserveOn(_schedulerProvider.ThreadPool)
                .Select(operations =>
                    operations
                        .UpdatedKeys
                        .Select(operationId => (operationId, operations.GetData(operationId)))
                        .Where(payload => payload.Item2 != null && 
                                          (payload.Item2.Status == OperationStatus.InProgress || payload.Item2.Status == OperationStatus.Successful))
                        .Select(payload => (payload.Item1, new List<string>(), payload.Item2.FinishedFilesSizeByHash.Keys.ToList(), payload.Item2.Progress))
                        .ToList())
                .SelectMany(operations => operations)
                .GroupBy(operation => operation.Item1)
                .Select(grp => grp.Scan((previous, current) =>
                {
                    var justProgressedFiles = current.Item3.Except(previous.Item3).ToList();
                    
                    return (current.Item1, justProgressedFiles, current.Item3, current.Item4);
                }))
                .Merge()
                .Where(updatedOperation => updatedOperation.Item2.Any())
                .Notify(this, updatedOperation => new OperationProgress(updatedOperation.Item1, updatedOperation.Item4,
                    updatedOperation.Item2));
        }
    }
}
