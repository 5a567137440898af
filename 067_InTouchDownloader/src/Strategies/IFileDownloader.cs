/*
 * Disposable downloader that returns the whole downloaded content as one byte array, with
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
namespace InTouch.Downloader.Strategies;

public interface IFileDownloader : IDisposable
{
    Task<byte[]> Download(string from, CancellationToken cancellationToken);
}
