namespace InTouch.FullUninstallerApp.Services;

/// <summary>
/// Provides access to the results of the uninstallation process.
/// </summary>
public static class ExecutionResult
{
    /// <summary>
    /// Defaults to Success (0) until a status is set, so an unset status yields exit code 0.
    /// </summary>
    private static UninstallFinishStatus _finishStatus;

    /// <summary>
    /// Gets the result of the uninstallation process.
    /// </summary>
    public static int ExitCode => (int)_finishStatus;

    /// <summary>
    /// Sets the finish status of the uninstallation process.
    /// </summary>
    /// <param name="finishStatus">The finish status to set.</param>
    public static void SetFinishStatus(UninstallFinishStatus finishStatus)
    {
        _finishStatus = finishStatus;
    }
}
