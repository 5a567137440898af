namespace InTouch.Downloader.Configurations;

public interface IProvideDownloaderConfigurations
{
    /// <summary>
    /// Time allowed for one file request, in seconds.
    /// </summary>
    int DownloadTimeoutInSeconds { get; }

    /// <summary>
    /// Parallel connections to one CDN host.
    /// </summary>
    int HttpMaxConnectionsPerServer { get; }
}
