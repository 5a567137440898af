/*
 * Persisted collection of update results, which ClearElevatedUpdates queries.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

internal class UpdateResults : PersistedStreamDataCollection<UpdateResult>
{
}
