/*
 * Identifies which setup page, if any, needs a reboot; None is the zero default.
 */
namespace InTouch.Bootstrap.Services.InstallSession
{
    public enum PageRequiringReboot
    {
        None,
        WindowsUpdates,
        Prerequisites
    }
}
