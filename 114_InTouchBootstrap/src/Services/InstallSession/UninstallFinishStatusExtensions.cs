/*
 * Treats every uninstall outcome except Success as retryable.
 */
namespace InTouch.Bootstrap.Services.InstallSession;

public static class UninstallFinishStatusExtensions
{
    public static bool CanRetry(this UninstallFinishStatus status)
    {
         return status != UninstallFinishStatus.Success;
    }
}
