/*
 * Lists the operations the install utility can be run to perform.
 */
namespace InTouch.InstallUtility;

internal enum Mode
{
	Install,
	Uninstall,
	FullUninstall,
	Update,
	Repair,
}
