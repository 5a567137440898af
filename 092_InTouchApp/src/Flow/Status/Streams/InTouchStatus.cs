namespace InTouch.App.Flow.Status.Streams;

/// <summary>
/// The platform status as communicated by InTouchService.
/// </summary>
internal enum InTouchStatus
{
    /// <summary>
    /// The application was just opened, and it has not received any status update from InTouchService.
    /// </summary>
    Unknown = 0,

    // Keeps the order for a POST comparison.
    Healing,
    ServerDown,
    ServiceDown,
    /// <summary>
    /// Online has the highest value; reordering members changes any ordinal comparison between
    /// statuses.
    /// </summary>
    Online
}
