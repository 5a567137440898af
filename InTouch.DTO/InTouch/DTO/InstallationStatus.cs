namespace InTouch.DTO;

/// <summary>
/// The state of an app as the library and the tiles show it.
/// </summary>
public enum InstallationStatus
{
    Unknown,
    None,
    NotInstalled,
    Available,
    InProgress,
    Installed,
    Warning,
    Failed,
    Corrupted,
    InstalledRollback,
    Repairable,
    Upgradable,
    UpgradeRequired,
    NotApplicable
}
