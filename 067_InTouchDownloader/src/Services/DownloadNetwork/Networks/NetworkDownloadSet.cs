using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;

namespace InTouch.Downloader.Services.DownloadNetwork.Networks;

/// <summary>
/// The files one run of a download network fetches.
/// </summary>
public abstract class NetworkDownloadSet
{
    public IReadOnlyCollection<ManifestFile> Files { get; }

    protected NetworkDownloadSet(IReadOnlyCollection<ManifestFile> files)
    {
        Files = files;
    }
}

/// <summary>
/// The files of one app version.
/// </summary>
public class AppDownloadSet : NetworkDownloadSet
{
    public App App { get; }

    public AppDownloadSet(App app, IReadOnlyCollection<ManifestFile> files) : base(files)
    {
        App = app;
    }
}

/// <summary>
/// Repository files found missing or damaged while healing.
/// </summary>
public class HealingDownloadSet : NetworkDownloadSet
{
    public HealingDownloadSet(IReadOnlyCollection<ManifestFile> files) : base(files)
    {
    }
}
