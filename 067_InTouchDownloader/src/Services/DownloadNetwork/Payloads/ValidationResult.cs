namespace InTouch.Downloader.Services.DownloadNetwork.Payloads;

/// <summary>
/// Outcome of checking a downloaded file's hash and size against its manifest entry.
/// </summary>
public abstract class ValidationResult : Download
{
    protected ValidationResult(Download download) : base(download)
    {
    }
}

public class ValidDownload : ValidationResult
{
    private readonly SuccessfulDownload _download;

    public byte[] Bytes => _download.Bytes;

    public ValidDownload(SuccessfulDownload download) : base(download)
    {
        _download = download;
    }

    public void Flush() => _download.Flush();
}

public class InvalidDownload : ValidationResult
{
    public InvalidDownload(Download download) : base(download)
    {
    }
}

/// <summary>
/// The file was found at its target location, so there is nothing to validate or write.
/// </summary>
public class NoNeedToValidateDownload : ValidationResult
{
    public NoNeedToValidateDownload(Download download) : base(download)
    {
    }
}
