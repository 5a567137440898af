/*
 * Starts a program in admin mode, waits for it to exit and returns an int.
 */
namespace InTouch.ServiceMonitor.Services;

public interface IProcessManager
{
	int ExecuteInAdminModeAndWaitForExit(string path, string arguments, string workingDirectory);
}
