/*
 * Outcomes of writing one file; each kind copies the Download data through the Download copy
 * constructor so later stages can still report the file, and the three kinds differ only by type.
 */
namespace InTouch.Downloader.Services.DownloadNetwork.Payloads;

/// <summary>
/// Outcome of writing a validated file to the repository.
/// </summary>
public abstract class PersistenceResult : Download
{
    protected PersistenceResult(Download download) : base(download)
    {
    }
}

public class PersistedSuccessfully : PersistenceResult
{
    public PersistedSuccessfully(Download download) : base(download)
    {
    }
}

public class AlreadyExists : PersistenceResult
{
    public AlreadyExists(Download download) : base(download)
    {
    }
}

public class NotPersisted : PersistenceResult
{
    public NotPersisted(Download download) : base(download)
    {
    }
}
