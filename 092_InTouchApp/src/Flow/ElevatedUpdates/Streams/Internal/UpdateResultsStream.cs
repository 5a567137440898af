/*
 * Persisted stream holding UpdateResults, starting out as an empty collection.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

internal class UpdateResultsStream : PersistedStream<UpdateResults>
{
	public override UpdateResults InitialState => new UpdateResults();
}
