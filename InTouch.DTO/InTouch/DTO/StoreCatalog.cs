using InTouch.DTO.IPC;

namespace InTouch.DTO;

/// <summary>
/// The apps this user may install: per app, what each channel offers under the user's licences.
/// </summary>
public class StoreCatalog : List<StoreInfoDTO>, IQueueMessage
{
    public StoreCatalog()
    {
    }

    public StoreCatalog(IEnumerable<StoreInfoDTO> apps) : base(apps)
    {
    }
}

public class StoreInfoDTO
{
    public string App { get; set; }
    public List<LicenseInfo> LicenseInfoPerChannel { get; set; } = new();
}

/// <summary>
/// One app version offered on a channel and the user's licence status for it.
/// </summary>
public class LicenseInfo
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string Channel { get; set; }
    public string BuildVersion { get; set; }
    public string CommercialVersion { get; set; }
    public string SalesForceProductVersion { get; set; }
    public IEnumerable<string> RelatedApps { get; set; } = new List<string>();
    public LicenseStatus Status { get; set; }

    /// <summary>
    /// Position of the entry in its app's list.
    /// </summary>
    public int Index { get; set; }
}
