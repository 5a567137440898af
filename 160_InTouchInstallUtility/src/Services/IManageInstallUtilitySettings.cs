/*
 * Exposes read-only settings: the service URL and the full-uninstaller tool's relative path.
 */
namespace InTouch.InstallUtility.Services;

public interface IManageInstallUtilitySettings
{
	string InTouchServiceUrl { get; }
	string FullUninstallerToolRelativePath { get; }
}
