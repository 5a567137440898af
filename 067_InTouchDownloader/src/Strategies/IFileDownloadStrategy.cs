/*
 * Picks downloaders by host type: check CanDownload first, then build one from the configuration.
 */
using InTouch.DataServicesClient.DTOs.Downloads;
namespace InTouch.Downloader.Strategies;

public interface IFileDownloadStrategy
{
    bool CanDownload(DownloadHostType downloadHostType);

    IFileDownloader GetDownloader(DownloadConfiguration configuration);
}
