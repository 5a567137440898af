/*
 * Recomputes the cache queue from the files queue by picking the next batch of cache-direction
 * files, bounded by total size and file count, and writes that batch into the CacheQueue.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams.Internal;
using Flow.Reactive.Services;

namespace Files.Sdk.Flow.Nanos
{
    internal class CacheSelector : QueryNano<FilesQueue>
    {
        /// <summary>
        /// 50 * 1024 * 1024 = 52,428,800 bytes, which fits in an int.
        /// </summary>
        private readonly int _downloadThresholdBytes = 50 * 1024 * 1024; // = 50 MB
        private readonly int _downloadMaxNumberFiles = 50;

        /// <summary>
        /// The current cache files are passed in along with the files queue, and the chosen batch
        /// replaces CacheQueue.Files completely.
        /// </summary>
        public override System.IObservable<System.Reactive.Unit> Connect() =>
            QueryWithQuery<CacheQueue>()
                .Select((payload) => payload.Item1.SelectNextFilesBatchWithThresholdMb(payload.Item2.Files.ToList(),
                    FileQueueDirection.Cache, _downloadThresholdBytes, _downloadMaxNumberFiles))
                .Update<IReadOnlyCollection<QueueFile>, CacheQueue>(this, (downloads, downloadsQueue) =>
                    downloadsQueue.Files = downloads.Cast<CacheQueueFile>().ToList());
    }
}
