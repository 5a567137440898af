/*
 * Persisted stream holding the OperationsHistory, starting from an empty history and marked
 * Public.
 */
using Flow.Reactive.Streams.Persisted;
using Flow.Reactive.Streams.Persisted.Table.Abstracts;

namespace InTouch.App.Flow.Operations.Streams;

internal class OperationsProgresses : PersistedStream<OperationsHistory>
{
    public override bool Public => true;
    public override OperationsHistory InitialState => new OperationsHistory();
}
