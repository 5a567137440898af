/*
 * Persisted collection of pending elevated updates; ClearElevatedUpdates removes entries from it.
 */
using Flow.Reactive.Streams.Persisted;

namespace InTouch.App.Flow.ElevatedUpdates.Streams.Internal;

internal class ElevatedUpdates : PersistedStreamDataCollection<ElevatedUpdate>
{
}
