/*
 * Reports whether Windows Update has a reboot pending.
 */
namespace InTouch.Bootstrap.Services.Adapters
{
    public interface IWindowsUpdatesAdapter
    {
        bool RebootPending();
    }
}
