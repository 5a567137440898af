/*
 * Outcome per stage; 0 means success and each other value names the stage that failed.
 */
namespace InTouch.Uninstall.Lib
{
	public enum UninstallExitCodes
	{
		Success = 0,
		FailedToStopRunningProcesses = 1,
		FailedToUninstallServices = 2,
		FailedToRemoveRegistryKeys = 3,
		FailedToDeleteFiles = 4,
		FailedToRemoveFirewallRules = 5
	}
}
