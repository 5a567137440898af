/*
 * Install state of a service: installed, not installed or disabled.
 */
namespace InTouch.Workflows.Services.WindowsService
{
    internal enum ServiceInstallStatus
    {
        Installed,
        NotInstalled,
        Disabled
    }
}
