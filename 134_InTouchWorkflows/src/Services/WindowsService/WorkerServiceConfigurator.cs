/*
 * Configures a service through sc.exe in the Windows system32 folder, creating it with automatic
 * start and deleting it by name. The create and delete commands ignore the base's default
 * arguments. They read the names from the ServiceName and DisplayName property keys, and an absent
 * key makes the dictionary indexer throw.
 */
using Velnonor.Logging;
using InTouch.Workflows.Services.Processes;

namespace InTouch.Workflows.Services.WindowsService;

internal class WorkerServiceConfigurator : BaseWindowsServiceConfigurator
{
    public WorkerServiceConfigurator(ILogger logger, IProcessLauncher processLauncherInstance) : base(logger, processLauncherInstance)
    {
    }
    public override WindowsServiceTypes Type => WindowsServiceTypes.WindowsService;

    protected override string InstallProcess(string serviceFullPath) =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "system32", "sc.exe");

    /// <summary>
    /// These keys are matched with the dictionary's own comparer, unlike the case-insensitive
    /// "serviceName" lookup in the base class.
    /// </summary>
    protected override string InstallProcessArguments(
        string serviceFileName,
        string arguments,
        string binPath,
        IDictionary<string, string> properties) =>
        $@"create ""{properties["ServiceName"]}"" binPath= ""{binPath}"" DisplayName= ""{properties["DisplayName"]}"" start= auto";

    protected override string UninstallProcessArguments(
        string serviceFileName,
        string arguments,
        string binPath,
        IDictionary<string, string> properties) => $@"delete ""{properties["ServiceName"]}""";

    protected override bool PostInstallationAction(string app, string version, string executablePath, string serviceName) => true;

    /// <summary>
    /// The path is wrapped in escaped quotes so it stays quoted inside the already quoted binPath
    /// value, e.g. binPath= "\"C:\a b\svc.exe\"".
    /// </summary>
    protected override string BinPath(string fullPath, string serviceName)
        => @"\""" + fullPath + @"\""";
}
