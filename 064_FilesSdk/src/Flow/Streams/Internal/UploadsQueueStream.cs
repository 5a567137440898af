/*
 * Declares a persisted stream whose state is the upload queue, and which starts out with no files.
 */
using System.Collections.Generic;
using Files.Sdk.Domain;
using Flow.Reactive.Streams.Persisted;

namespace Files.Sdk.Flow.Streams.Internal
{
    internal class UploadsQueueStream : PersistedStream<UploadsQueue>
    {
        public override UploadsQueue InitialState => new UploadsQueue();
    }

    internal class UploadsQueue : PersistedStreamData
    {
        /// <summary>
        /// Defaults to an empty list, so Files is not null in a fresh queue.
        /// </summary>
        public IEnumerable<UploadQueueFile> Files { get; set; } = new List<UploadQueueFile>();
    }
}
