/*
 * Whenever the files queue or the cache queue produces a value, picks the next download batch and
 * uses it to replace the downloads queue, which the orchestrator then compares by hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams.Internal;
using Files.Sdk.Services;
using Flow.Rx.Extensions;
using Flow.Reactive.Services;
using static Flow.Reactive.Services.NanoExtensions;

namespace Files.Sdk.Flow.Nanos
{
    class DownloaderSelector : QueryNano<FilesQueue>
    {
        /// <summary>
        /// 50 * 1024 * 1024 = 52,428,800 bytes per batch.
        /// </summary>
        private readonly int _downloadThresholdBytes = 50 * 1024 * 1024;
        /// <summary>
        /// At most 50 files per batch.
        /// </summary>
        private readonly int _downloadMaxNumberFiles = 50;

        public override IObservable<Unit> Connect()
        {
            return QueryWithQuery<CacheQueue>()
                .Select(payload =>
                {
                    var (filesQueue, cacheQueue) = payload;
                    var cacheFiles = cacheQueue.Files.ToList();
                    
                    // The current cache queue files go into the selection along with the download
                    // direction and both limits.
                    var batch = filesQueue.SelectNextFilesBatchWithThresholdMb(cacheFiles, FileQueueDirection.Download, _downloadThresholdBytes, _downloadMaxNumberFiles);
                    return batch;
                })
                .Update<IReadOnlyCollection<QueueFile>, DownloadsQueue>(this, (downloads, downloadsQueue) =>
                {
                    // The list is replaced, not merged, so a file missing from this batch drops
                    // out. Every batch entry must be a DownloadQueueFile, or Cast throws.
                    downloadsQueue.Files = downloads.Cast<DownloadQueueFile>().ToList();
                    
                    return;
                });
        }
    }
}
