/*
 * Persisted stream whose initial state is an empty DownloadsQueue, holding a settable sequence of
 * DownloadQueueFile entries that starts as an empty list.
 */
using System.Collections.Generic;
using Files.Sdk.Domain;
using Flow.Reactive.Streams.Persisted;


namespace Files.Sdk.Flow.Streams.Internal
{
    internal class DownloadsQueueStream : PersistedStream<DownloadsQueue>
    {
        public override DownloadsQueue InitialState => new DownloadsQueue();
    }

    internal class DownloadsQueue : PersistedStreamData
    {
        public IEnumerable<DownloadQueueFile> Files { get; set; } = new List<DownloadQueueFile>();
    }
}
