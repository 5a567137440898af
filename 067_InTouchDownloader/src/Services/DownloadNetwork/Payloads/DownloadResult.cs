namespace InTouch.Downloader.Services.DownloadNetwork.Payloads;

/// <summary>
/// Outcome of fetching one file. Built by reflection from (Download) or (Download, bytes).
/// </summary>
public abstract class DownloadResult : Download
{
    protected DownloadResult(Download download) : base(download)
    {
    }
}

/// <summary>
/// The file was already at its target location.
/// </summary>
public class AlreadyDownloaded : DownloadResult
{
    public AlreadyDownloaded(Download download) : base(download)
    {
    }
}

public class SuccessfulDownload : DownloadResult
{
    public byte[] Bytes { get; private set; }

    public SuccessfulDownload(Download download, byte[] bytes) : base(download)
    {
        Bytes = bytes;
    }

    /// <summary>
    /// Drops the downloaded content once it has been written.
    /// </summary>
    public void Flush() => Bytes = null;
}

public class FailedDownload : DownloadResult
{
    public FailedDownload(Download download) : base(download)
    {
    }
}

/// <summary>
/// The CDN answered with a server error; the file is retried once the first pass is over.
/// </summary>
public class FailedDownloadDueToCdnConnectivity : DownloadResult
{
    public DateTimeOffset LastTryDate { get; } = DateTimeOffset.Now;

    public FailedDownloadDueToCdnConnectivity(Download download) : base(download)
    {
    }
}
