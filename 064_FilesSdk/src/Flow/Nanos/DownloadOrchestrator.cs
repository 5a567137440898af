/*
 * Starts downloads for files that newly appear in the downloads queue and announces each result as
 * FileFinished. Scan keeps the previous snapshot, and every file in the first snapshot counts as
 * new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams;
using Files.Sdk.Flow.Streams.Internal;
using Files.Sdk.Services;
using Flow.Rx.Extensions;
using Flow.Reactive.Services;
using static Flow.Reactive.Services.NanoExtensions;

namespace Files.Sdk.Flow.Nanos
{
    class DownloadOrchestrator: QueryNano<DownloadsQueue>
    {
        private readonly IDownloader _downloader;

        public DownloadOrchestrator(IDownloader downloader)
        {
            _downloader = downloader;
        }

        public override IObservable<Unit> Connect()
        {
            // New means the hash is absent from the previous snapshot. For example, [a, b]
            // followed by [b, c] starts only c. A file that stays queued is not restarted, but one
            // that leaves and returns is started again.
            return Query
                .Select(downloads => (
                    current: downloads.Files.ToList(),
                    newFiles: downloads.Files.ToList()
                ))
                .Scan((previous, current) =>
                (
                    current: current.current,
                    newFiles: current.current.Where(c => previous.current.All(p => p.Hash != c.Hash)).ToList()
                ))
                .SelectMany(filesToDownloads => filesToDownloads.newFiles)
                .MergeSelect(fileToDownload =>
                {
                    return _downloader.Download(fileToDownload);
                })
                .Notify(this, downloadResult =>
                {
                    // Pairs the file with the result reported by the downloader.
                    return new FileFinished(downloadResult.file, downloadResult.result);
                });
        }
    }
}
