/*
 * Public persisted stream whose state is the whole per-app operation history, starting empty.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.Operations.Streams;

internal class ServiceSideOperationsProgresses : PersistedStream<ServiceSideOperationsHistory>
{
    public override bool Public { get; } = true;

    /// <summary>
    /// Expression-bodied, so every read builds a new empty history.
    /// </summary>
    public override ServiceSideOperationsHistory InitialState => new ServiceSideOperationsHistory();
}
