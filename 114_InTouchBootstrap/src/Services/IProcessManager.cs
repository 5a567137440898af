/*
 * Kills processes by id (optionally the whole tree), by executable path or by name.
 */
namespace InTouch.Bootstrap.Services
{
    public interface IProcessManager
    {
        bool KillProcessById(int pid, bool entireProcessTree = false);
        bool KillAllRunningProcessesOnPath(string path);
        bool KillAllRunningProcessesByName(string name);
    }
}
