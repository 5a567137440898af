namespace InTouch.Logging;

/// <summary>
/// Which user a log line names: the account the process runs under (the service), or the
/// logged-in user, falling back to the process account when none is known.
/// </summary>
public enum LoggingUserStrategy
{
    LogAsInTouchUser,
    FallBackUserName
}
