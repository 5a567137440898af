/*
 * Restarts, stops or checks Windows services by name.
 */
namespace InTouch.Bootstrap.Services
{
    public interface IServiceManager
    {
        bool Restart(string name);
        bool Stop(string name);
        bool IsInstalledAndRunning(string name);
    }
}
