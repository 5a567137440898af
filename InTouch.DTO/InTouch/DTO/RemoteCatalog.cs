namespace InTouch.DTO;

/// <summary>
/// The apps the data services offer on the asked channels.
/// </summary>
public class RemoteCatalog : List<AppWithRelatedApps>
{
}

/// <summary>
/// An app version on a channel with what else it brings.
/// </summary>
public class AppWithRelatedApps : AppInfo
{
    public string Type { get; set; }
    public string CommercialVersion { get; set; }
    public string SalesForceProductVersion { get; set; }
    public IEnumerable<string> RelatedApps { get; set; } = new List<string>();
}
