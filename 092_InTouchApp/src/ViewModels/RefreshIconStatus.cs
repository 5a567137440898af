namespace InTouch.App.ViewModels;

/// <summary>
/// The refresh button owns the status of the whole connection with the Data Services.
/// but, the download productlines, is independent
/// </summary>
public enum RefreshIconStatus
{
    /// <summary>
    /// Unchecked is 0, the state before any connection check.
    /// </summary>
    Unchecked,

    Checking,

    Completed,
    FailToLoadAvailableProductLines,

    FailToLoadLicenses,
    FailToLoadCatalog
}
