/*
 * Turns operations table updates into operation-terminated notifications. On each update it keeps
 * the changed ids whose operations exist and are not Processing. It then groups them by id so each
 * operation's status history is tracked on its own, and notifies once per status change.
 */
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;
using Flow.Rx.Extensions.Schedulers;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

namespace Files.Sdk.Flow.Nanos
{
    internal class TerminatedReporter : QueryNano<OperationsTable>
    {
        private readonly ISchedulerProvider _schedulerProvider;

        public TerminatedReporter(
            ISchedulerProvider schedulerProvider)
        {
            _schedulerProvider = schedulerProvider;
        }

        public override IObservable<Unit> Connect()
        {
            return 
                Query
                .ObserveOn(_schedulerProvider.ThreadPool)
                .Select(operations =>
                {
                    // Only keys changed in this update are examined.
                    return operations.UpdatedKeys
                            .Select(operationId => (operationId, operations.GetData(operationId)))
                            .Where(payload => payload.Item2 != null && payload.Item2.Status != OperationStatus.Processing)
                            .Select(payload => (payload.operationId, payload.Item2.Status))
                            .ToList();
                                               
                })
                .SelectMany(operations => operations)
                .GroupBy(operation => operation.operationId)
                .Select(grp => grp.DistinctUntilChanged(operation => operation.Item2).Scan((previous, current) => current.Item2 == previous.Item2 ? (null, default) : 
                                                                                      (operationId: current.operationId, operationStatus: current.Item2)))
                .Merge()
                .Where(updatedOperation => (updatedOperation != (null, default)) && updatedOperation.Item2 != default)
                .Notify(this, updatedOperation => new OperationTerminated(updatedOperation.operationId, updatedOperation.Item2.ConvertTo()));
        }
    }
}
