/*
 * Emits a download queue file's content as byte arrays; disposable, cancellable per call.
 */
using System;
using System.Threading;
using Files.Sdk.Domain;

namespace Files.Sdk.Services
{
    internal interface IDownloadClient : IDisposable
    {
        IObservable<byte[]> Download(DownloadQueueFile file, CancellationToken cancellationToken);
    }
}
