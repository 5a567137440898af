using InTouch.Configurations;

namespace InTouch.Downloader.Configurations;

/// <summary>
/// Downloader settings from the program's app settings; a missing or unreadable value falls back
/// to its default.
/// </summary>
public class DownloaderConfigurations : ConfigurationsProvider, IProvideDownloaderConfigurations
{
    public int DownloadTimeoutInSeconds => ReadInt("DownloadTimeoutInSeconds", 300);

    public int HttpMaxConnectionsPerServer => ReadInt("HttpMaxConnectionsPerServer", 8);

    private int ReadInt(string key, int fallback) =>
        int.TryParse(AppSettings[key], out var value) && value > 0 ? value : fallback;
}
