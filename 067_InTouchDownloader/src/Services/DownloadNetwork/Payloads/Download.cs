using InTouch.Conventions;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;

namespace InTouch.Downloader.Services.DownloadNetwork.Payloads;

/// <summary>
/// One file going through the download network: the manifest entry, the remote name (its hash),
/// where it is stored in the repository, and the app it is downloaded for (none when healing).
/// Every later stage result carries the same data on, so each stage can still report it.
/// </summary>
public class Download
{
    public ManifestFile File { get; }
    public string Url { get; }
    public string TargetLocation { get; }
    public App AppId { get; }
    public long TotalDownloadSize { get; }
    public CancellationTokenSource Cancellation { get; }

    public Download(ManifestFile file, CancellationTokenSource cancellation, App appId, long totalDownloadSize,
        IProvideInTouchFolderContext folderContext)
    {
        File = file;
        Url = file.FileHash;
        TargetLocation = folderContext.FilePathAtRepository(file.FileHash);
        AppId = appId;
        TotalDownloadSize = totalDownloadSize;
        Cancellation = cancellation;
    }

    protected Download(Download download)
    {
        File = download.File;
        Url = download.Url;
        TargetLocation = download.TargetLocation;
        AppId = download.AppId;
        TotalDownloadSize = download.TotalDownloadSize;
        Cancellation = download.Cancellation;
    }
}
