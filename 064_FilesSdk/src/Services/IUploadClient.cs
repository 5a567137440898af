/*
 * Uploads one queue file, signalling completion with Unit; disposable and cancellable per call.
 */
using System;
using System.Reactive;
using System.Threading;
using Files.Sdk.Domain;

namespace Files.Sdk.Services
{
    internal interface IUploadClient : IDisposable
    {
        IObservable<Unit> Upload(UploadQueueFile file, CancellationToken cancellationToken);
    }
}
