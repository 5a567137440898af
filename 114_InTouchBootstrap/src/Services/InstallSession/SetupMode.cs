/*
 * Kind of setup run, with Undefined as the zero default.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public enum SetupMode
    {
        Undefined,
        Install,
        Update,
        Uninstall,
        Repair
    }
}
