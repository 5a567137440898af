/*
 * Contract for a network that downloads one typed set and reports completed versus total files.
 */
using System.Threading.Tasks;
namespace InTouch.Downloader.Services.DownloadNetwork.Networks;

public interface IDownloadNetwork<in T> : IDownloadNetwork, IReleaseDownloader
    where T : NetworkDownloadSet
{
    Task<bool> ExecuteFor(T downloadSet);

    public (int CompletedDownloadsCount, int TotalFilesCount) DownloadsResume { get; }
}
