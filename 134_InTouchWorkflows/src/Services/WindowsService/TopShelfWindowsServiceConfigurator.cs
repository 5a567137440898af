/*
 * Configures a service whose own executable installs and uninstalls itself: the launched process
 * is the service path, and the base's default install or uninstall arguments pass through
 * unchanged. The binary path appends a -servicename switch. For sc config its backslashes and
 * quotes are escaped so they survive inside the quoted binPath value.
 */
using Velnonor.Logging;
using InTouch.Workflows.Services.Processes;

namespace InTouch.Workflows.Services.WindowsService;

internal class TopShelfWindowsServiceConfigurator : BaseWindowsServiceConfigurator
{
    public override WindowsServiceTypes Type => WindowsServiceTypes.TopShelfWindowsService;

    protected override string BinPath(string fullPath, string serviceName)
        => $"\"{fullPath}\" -servicename \"{serviceName}\"";

    protected override string InstallProcess(string serviceFullPath)
        => serviceFullPath;

    protected override string InstallProcessArguments(
        string serviceFileName,
        string arguments,
        string binPath,
        IDictionary<string, string> properties) => arguments;

    protected override string UninstallProcessArguments(
        string serviceFileName,
        string arguments,
        string binPath,
        IDictionary<string, string> properties)
    {
        return InstallProcessArguments(serviceFileName, arguments, binPath, properties);
    }

    protected override string UpdateProcessArguments(string serviceName, string binPath, string displayName)
    {
        // Backslashes are doubled before quotes are escaped, e.g. "C:\a\s.exe" -servicename "X"
        // becomes \"C:\\a\\s.exe\" -servicename \"X\".
        string binPathWithReplacedQuotes = binPath.Replace("\\", "\\\\").Replace("\"", "\\\"");
        return base.UpdateProcessArguments(serviceName, binPathWithReplacedQuotes, displayName);
    }

    protected override bool PostInstallationAction(
        string app,
        string version,
        string executablePath,
        string serviceName)
    {
        return true;
    }

    public TopShelfWindowsServiceConfigurator(ILogger logger, IProcessLauncher processLauncherInstance) : base(logger, processLauncherInstance)
    {
    }
}
