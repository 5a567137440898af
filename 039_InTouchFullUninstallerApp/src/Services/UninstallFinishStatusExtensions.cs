/*
 * Every status except Success, Canceled included, counts as retryable.
 */
namespace InTouch.FullUninstallerApp.Services;

public static class UninstallFinishStatusExtensions
{
    public static bool CanRetry(this UninstallFinishStatus status) => status != UninstallFinishStatus.Success;
}
