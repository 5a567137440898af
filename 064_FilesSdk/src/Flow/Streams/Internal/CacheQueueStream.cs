/*
 * Persisted stream whose initial state is an empty CacheQueue, a settable sequence of
 * CacheQueueFile entries that starts as an empty list.
 */
using System.Collections.Generic;
using Files.Sdk.Domain;
using Flow.Reactive.Streams.Persisted;


namespace Files.Sdk.Flow.Streams.Internal
{
    internal class CacheQueueStream : PersistedStream<CacheQueue>
    {
        public override CacheQueue InitialState => new CacheQueue();
    }

    internal class CacheQueue : PersistedStreamData
    {
        public IEnumerable<CacheQueueFile> Files { get; set; } = new List<CacheQueueFile>();
    }
}
