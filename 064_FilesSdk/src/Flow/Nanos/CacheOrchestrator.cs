/*
 * Watches the cache queue and starts a download for each file that newly appears in it, announcing
 * every finished download as a FileFinished notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams.Internal;
using Files.Sdk.Services;
using Flow.Reactive.Services;
using Flow.Rx.Extensions;

namespace Files.Sdk.Flow.Nanos
{
    internal class CacheOrchestrator : QueryNano<CacheQueue>
    {
        private readonly ICacheDownloader _cacheDownloader;

        public CacheOrchestrator(ICacheDownloader cacheDownloader) => _cacheDownloader = cacheDownloader;

        /// <summary>
        /// Scan has no seed, so the first snapshot passes through as is and all its files are
        /// downloaded. After that, only files whose Hash is absent from the previous snapshot are
        /// downloaded: previous {A,B} and current {B,C} downloads only C.
        /// </summary>
        public override IObservable<Unit> Connect() =>
            Query
                .Select(cache => (cache.Files.ToList(), cache.Files.ToList()))
                .Scan((previous, current) =>
                    (current.Item1,
                        current.Item1.Where(c => !previous.Item1.Any(p => p.Hash == c.Hash)).ToList()))
                .SelectMany(filesToDownloads => filesToDownloads.Item2)
                .MergeSelect(fileToDownload => _cacheDownloader.Download(fileToDownload))
                .Notify(this, downloadResult => new FileFinished(downloadResult.Item2, downloadResult.Item1));
    }
}
