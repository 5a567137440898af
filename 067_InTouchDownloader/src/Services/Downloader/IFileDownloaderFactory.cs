/*
 * Builds a file downloader bound to a given cache path.
 */
using InTouch.Downloader.Strategies;
namespace InTouch.Downloader.Services.Downloader;

public interface IFileDownloaderFactory
{
    IFileDownloader GenerateDownloader(string cachePath);
}
