using InTouch.DTO.IPC;

namespace InTouch.DTO;

/// <summary>
/// The service started checking the user's licences.
/// </summary>
public class GemaltoUpdating : IQueueMessage
{
}

/// <summary>
/// The service finished checking the user's licences.
/// </summary>
public class GemaltoUpdateFinished : IQueueMessage
{
}

/// <summary>
/// Steps of refreshing the store: product lines, licences, catalog.
/// </summary>
public enum RefreshInTouchStatus
{
    DataReady,
    RefreshingProductLines,
    RefreshingLicenses,
    Catalog,
    Success,
    Error,
    HadError
}

/// <summary>
/// Where the store refresh is, the error of each step (null when it went well) and when it
/// last succeeded.
/// </summary>
public class RefreshInTouchUpdating : IQueueMessage
{
    public RefreshInTouchStatus Status { get; set; }
    public Dictionary<RefreshInTouchStatus, Exception> ErrorByEachStep { get; set; } = new();
    public DateTimeOffset? LastSuccessfulSyncDate { get; set; }
}
