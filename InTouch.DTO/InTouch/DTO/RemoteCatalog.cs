namespace InTouch.DTO;

/// <summary>
/// The apps the data services offer on the asked channels.
/// </summary>
public class RemoteCatalog : List<AppWithRelatedApps>
{
}

public class AppWithRelatedApps
{
    public string Name { get; set; }
    public string Type { get; set; }
    public string Channel { get; set; }
    public string FullVersion { get; set; }
    public string CommercialVersion { get; set; }
    public string SalesForceProductVersion { get; set; }
    public IEnumerable<string> RelatedApps { get; set; } = new List<string>();
}
