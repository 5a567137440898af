/*
 * Persisted stream whose state is an ElevatedUpdates collection, starting out empty.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

internal class ElevatedUpdatesStream : PersistedStream<ElevatedUpdates>
{
	public override ElevatedUpdates InitialState => new ElevatedUpdates();
}
