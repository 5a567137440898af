namespace InTouch.DTO;

/// <summary>
/// Every app on this machine with the state of each of its versions.
/// </summary>
public class CatalogSnapshot
{
    public CatalogSnapshot()
    {
    }

    public CatalogSnapshot(List<AppSnapshot> apps) => Apps = apps;

    public List<AppSnapshot> Apps { get; set; } = new();
}

public class AppSnapshot
{
    public AppSnapshot()
    {
    }

    public AppSnapshot(List<VersionSnapshot> versions) => Versions = versions;

    public List<VersionSnapshot> Versions { get; set; } = new();
}

public class VersionSnapshot
{
    public App App { get; set; }
    public VersionSnapshotState State { get; set; }
}

public enum VersionSnapshotState
{
    None,
    Current,
    Valid,
    Incomplete,
    InProgress,
    Failed,
    UnInstalling
}
