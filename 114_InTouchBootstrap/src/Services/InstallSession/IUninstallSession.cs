/*
 * Holds the outcome of an uninstall run as a settable UninstallFinishStatus.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface IUninstallSession
    {
        UninstallFinishStatus UninstallStatus { get; set; }
    }
}
