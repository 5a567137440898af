/*
 * Handles one DownloadQueueFile and emits its finished result paired with that same file.
 */
using System;
using Files.Sdk.Domain;
using Files.Sdk.Flow.Streams.Internal;

namespace Files.Sdk.Services
{
    internal interface IDownloader
    {
        IObservable<(FileFinishedResult result, DownloadQueueFile file)> Download(DownloadQueueFile fileToDownload);
    }
}
