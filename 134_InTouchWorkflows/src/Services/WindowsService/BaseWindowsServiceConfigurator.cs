/*
 * Installs, updates, starts, stops and uninstalls a Windows service for an app version, while
 * subclasses supply the executable and argument strings for each service kind. The public entry
 * points take the service name from the manifest properties and read the current install status
 * through a ServiceController. From there they branch: an installed service is stopped and
 * reconfigured with sc, a missing one is installed by an external process, and a disabled one is
 * refused. Install and uninstall both recheck the status afterwards. Their two main entry points
 * log any exception and return false.
 */
using System.ServiceProcess;
using Velnonor.Logging;
using InTouch.Conventions;
using InTouch.Workflows.Services.Processes;
using static InTouch.Logging.LogFormatters;

namespace InTouch.Workflows.Services.WindowsService;

internal abstract class BaseWindowsServiceConfigurator : IWindowsServiceConfigurator
{
    protected readonly ILogger Logger;
    protected readonly IProcessLauncher ProcessLauncherInstance;
    public abstract WindowsServiceTypes Type { get; }

    /// <summary>
    /// Executable launched for install and uninstall; it receives the full service path, so a
    /// subclass can run the service executable itself or a separate tool.
    /// </summary>
    protected abstract string InstallProcess(string serviceFullPath);

    /// <summary>
    /// Turns the base's default arguments into the final command line; binPath and properties are
    /// passed so an override can replace the defaults entirely.
    /// </summary>
    protected abstract string InstallProcessArguments(
        string serviceFileName,
        string arguments,
        string binPath,
        IDictionary<string, string> properties);

    protected abstract string UninstallProcessArguments(
        string serviceFileName,
        string arguments,
        string binPath,
        IDictionary<string, string> properties);

    /// <summary>
    /// Runs only after the install process succeeded, and its result becomes InstallService's
    /// result.
    /// </summary>
    protected abstract bool PostInstallationAction(
        string app,
        string version,
        string executablePath,
        string serviceName);

    protected abstract string BinPath(
        string fullPath,
        string serviceName);

    /// <summary>
    /// Looks up "serviceName" case-insensitively, falls back to app, and turns spaces and slashes
    /// into dots, e.g. app "My App/Core" with no property gives "My.App.Core".
    /// </summary>
    public string GetServiceName(
        string app,
        IDictionary<string, string> manifestProperties)
    {
        return GetCustomPropertyValue(
            "serviceName",
            app,
            manifestProperties,
            true);
    }

    public bool UninstallService(
        string app,
        string version,
        string executablePath,
        IDictionary<string, string> properties)
    {
        string installServiceName = GetServiceName(app, properties);

        try
        {
            // TryStopService returns false only when an installed service failed to stop, and then
            // alreadyUninstalled is false, so false is returned; NotInstalled or Disabled returns
            // true with alreadyUninstalled true and skips straight to the final check.
            if (!TryStopService(installServiceName, out bool alreadyUninstalled))
                return alreadyUninstalled;

            // The uninstall process runs only for a service that was installed and has now
            // stopped.
            if (!alreadyUninstalled && !UninstallService(app, version, executablePath, installServiceName, properties))
                return false;

            // Disabled counts as uninstalled here, as it does in TryStopService.
            return EnsureServiceUninstalled(installServiceName);
        }
        catch (Exception ex)
        {
            Logger.LogServiceError($"Unexpected error while trying to uninstall service {installServiceName}", GetType().Name, ex);
            return false;
        }
    }

    public bool InstallOrUpdateService(
        string app,
        string version,
        string executablePath,
        IDictionary<string, string> properties)
    {
        string installServiceName = GetServiceName(app, properties);
        try
        {
            switch (GetServiceInstallStatus(installServiceName))
            {
                case ServiceInstallStatus.Installed:
                    // An installed service is stopped before sc rewrites its binary path and
                    // display name.
                    if (!StopService(installServiceName))
                        return false;

                    if (!UpdateService(app, version, executablePath, properties, installServiceName))
                        return false;

                    break;

                case ServiceInstallStatus.NotInstalled:
                    if (!InstallService(app, version, executablePath, properties, installServiceName))
                        return false;

                    break;

                case ServiceInstallStatus.Disabled:
                    Logger.LogServiceWarn($"Cannot update {installServiceName} because it is currently disabled", GetType().Name);
                    return false;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Status is read again because an exit code of 0 from the install or sc process does
            // not prove the service is registered with a usable start type.
            if (GetServiceInstallStatus(installServiceName) != ServiceInstallStatus.Installed)
            {
                Logger.LogServiceWarn($"{installServiceName} remained uninstalled after installation finished", GetType().Name);
                return false;
            }
            // StartService adds --upgraded only when app matches InTouchService.ShortName.
            return StartService(installServiceName, app);
        }
        catch (Exception ex)
        {
            Logger.LogServiceError($"Unexpected error while trying to install service {installServiceName}", GetType().Name, ex);
            return false;
        }
    }

    public bool StopService(string app, IDictionary<string, string> properties)
    {
        string installServiceName = GetServiceName(app, properties);
        return StopService(installServiceName);
    }

    protected BaseWindowsServiceConfigurator(ILogger logger, IProcessLauncher processLauncherInstance)
    {
        Logger = logger;
        ProcessLauncherInstance = processLauncherInstance;
    }

    /// <summary>
    /// Returns true when nothing needs stopping or the stop succeeded; alreadyUninstalled tells the
    /// caller to skip the uninstall process.
    /// </summary>
    private bool TryStopService(string installServiceName, out bool alreadyUninstalled)
    {
        switch (GetServiceInstallStatus(installServiceName))
        {
            case ServiceInstallStatus.Installed:
                alreadyUninstalled = false;
                break;

            case ServiceInstallStatus.NotInstalled:
                alreadyUninstalled = true;
                return true;

            case ServiceInstallStatus.Disabled:
                alreadyUninstalled = true;
                return true;

            default:
                throw new ArgumentOutOfRangeException();
        }
     
        return StopService(installServiceName);
    }

    /// <summary>
    /// Mirrors InstallService: resolves the versioned executable, lets the subclass shape the
    /// default uninstall arguments and the launched program, and requires exit code 0 with empty
    /// error output, so any stderr text fails even on exit code 0.
    /// </summary>
    private bool UninstallService(string app, string version, string executablePath, string serviceName, IDictionary<string, string> properties)
    {
        string serviceAppPath = ServicePath(app, version, executablePath);
        string serviceExe = Path.GetFileName(serviceAppPath);
        string workingDirectory = WorkingDirectory(serviceAppPath);
        string arguments = GetUninstallArguments(serviceName);
        string modifiedArgument = UninstallProcessArguments(serviceExe, arguments, BinPath(serviceAppPath, serviceName), properties);
        string installProcess = InstallProcess(serviceAppPath);

        var (exitCode, _, errorOutput) = ProcessLauncherInstance.NewProcess(
            installProcess,
            modifiedArgument,
            workingDirectory);
        if (exitCode == 0 && string.IsNullOrEmpty(errorOutput))
            return true;

        Logger.LogServiceError($"Failed to uninstall {serviceName}. Process returned {exitCode} and output {errorOutput}",
            GetType().Name);
        return false;
    }

    private bool EnsureServiceUninstalled(string serviceName)
    {
        switch (GetServiceInstallStatus(serviceName))
        {
            case ServiceInstallStatus.Installed:
                Logger.LogServiceWarn($"{serviceName} remained installed after uninstallation finished", GetType().Name);
                return false;

            case ServiceInstallStatus.NotInstalled:
            case ServiceInstallStatus.Disabled:
                return true;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected string GetUninstallArguments(string serviceName)
        => "uninstall -servicename:" + serviceName;

    private bool InstallService(
        string app,
        string version,
        string executablePath,
        IDictionary<string, string> properties,
        string serviceName)
    {
        string serviceAppPath = ServicePath(app, version, executablePath);
        string serviceExe = Path.GetFileName(serviceAppPath);
        string displayName = GetDisplayName(app, properties);
        string workingDirectory = WorkingDirectory(serviceAppPath);
        string arguments = GetInstallArguments(serviceName, displayName);
        string modifiedArgument = InstallProcessArguments(serviceExe, arguments, BinPath(serviceAppPath, serviceName), properties);
        string installProcess = InstallProcess(serviceAppPath);

        var (exitCode, _, errorOutput) = ProcessLauncherInstance.NewProcess(
            installProcess,
            modifiedArgument,
            workingDirectory);

        if (exitCode == 0 && string.IsNullOrEmpty(errorOutput))
            return PostInstallationAction(app, version, executablePath, serviceName);

        Logger.LogServiceError($"Failed to install {serviceName}. Process returned {exitCode} and output {errorOutput}",
            GetType().Name);
        return false;
    }

    /// <summary>
    /// Null leaves the working directory to the process launcher's default.
    /// </summary>
    protected virtual string WorkingDirectory(string serviceFullPath)
        => null;

    /// <summary>
    /// sc requires the space after each "name=" token; binPath is wrapped in quotes here, so any
    /// quotes inside it must already be escaped by the caller.
    /// </summary>
    protected virtual string UpdateProcessArguments(string serviceName, string binPath, string displayName)
        => $@"config ""{serviceName}"" binPath= ""{binPath}"" DisplayName= ""{displayName}""";

    protected string GetInstallArguments(string serviceName, string displayName)
        => $@"install -servicename ""{serviceName}"" -displayname ""{displayName}""";

    protected bool UpdateService(
        string app,
        string version,
        string executablePath,
        IDictionary<string, string> properties,
        string serviceName)
    {
        string serviceAppPath = ServicePath(app, version, executablePath);
        string binPath = BinPath(serviceAppPath, serviceName);
        string displayName = GetDisplayName(app, properties);
        string arguments = UpdateProcessArguments(serviceName, binPath, displayName);

        // Updates always run sc with no working directory, whatever InstallProcess returns for
        // this service kind.
        var (exitCode, _, errorOutput) = ProcessLauncherInstance.NewProcess("sc", arguments, null);
        if (exitCode == 0 && string.IsNullOrEmpty(errorOutput))
            return true;

        Logger.LogServiceError($"Failed to update {serviceName}. Process returned {exitCode} and output {errorOutput}",
            GetType().Name);
        return false;
    }

    /// <summary>
    /// Each version installs from its own folder under the app's version repository.
    /// </summary>
    protected static string ServicePath(string app, string version, string exe)
        => Path.Combine(
                InTouchEnvironment.AppVersionRepositoryFolder(app, version),
                exe);

    /// <summary>
    /// The display name falls back to the app name and, unlike the service name, keeps spaces and
    /// slashes.
    /// </summary>
    protected static string GetDisplayName(string displayName, IDictionary<string, string> manifestProperties)
    {
        return GetCustomPropertyValue("displayName", displayName, manifestProperties, false);
    }

    private bool StopService(string serviceName)
    {
        ServiceController sc = GetServiceControllerInstance(serviceName);
        // A missing service, or one in any state other than Running, counts as already stopped.
        if (sc?.Status != ServiceControllerStatus.Running)
            return true;

        try
        {
            sc.Stop();
            // WaitForStatus throws System.ServiceProcess.TimeoutException after 30 seconds, which
            // the catch turns into false.
            sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
        }
        catch (Exception ex)
        {
            Logger.LogServiceError($"Unexpected error while trying to stop service {serviceName}", GetType().Name, ex);
            return false;
        }
        finally
        {
            sc.Close();
            sc.Dispose();
        }

        return true;
    }

    public bool StartService(string serviceName, string appName = null)
    {
        ServiceController sc = GetServiceControllerInstance(serviceName);
        if (sc == null)
        {
            Logger.LogServiceWarn($"Could not start {serviceName}, service was not found on the list of available services.", GetType().Name);
            return false;
        }

        try
        {
            // Case-insensitive comparison; a null appName compares unequal and gives an empty
            // argument list.
            var args = InTouchService.ShortName.Equals(appName, StringComparison.InvariantCultureIgnoreCase) ? new[]{"--upgraded"} : Array.Empty<string>();
            sc.Start(args);
            sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
        }
        catch (Exception ex)
        {
            Logger.LogServiceError($"Unexpected error while trying to start service {serviceName}", GetType().Name, ex);
            return false;
        }
        finally
        {
            sc.Close();
            sc.Dispose();
        }

        return true;
    }

    /// <summary>
    /// No controller means NotInstalled, a Disabled start type means Disabled, and any other start
    /// type means Installed.
    /// </summary>
    private ServiceInstallStatus GetServiceInstallStatus(string serviceName)
    {
        ServiceController sc = GetServiceControllerInstance(serviceName);
        if (sc == null)
            return ServiceInstallStatus.NotInstalled;

        if (sc.StartType != ServiceStartMode.Disabled)
            return ServiceInstallStatus.Installed;

        return ServiceInstallStatus.Disabled;
    }

    private static string GetCustomPropertyValue(
        string propertyName,
        string defaultValue,
        IDictionary<string, string> manifestProperties,
        bool replaceChars)
    {
        // The first key matching case-insensitively wins; a present but empty value is treated
        // like a missing one.
        var value = manifestProperties.Where(kvp => kvp.Key.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase))
                            .Select(kvp => kvp.Value)
                            .FirstOrDefault();
        if (string.IsNullOrEmpty(value))
            value = defaultValue;

        if (!replaceChars)
            return value;

        return value.Replace(' ', '.').Replace('/', '.').Replace('\\', '.');
    }

    /// <summary>
    /// Constructing a ServiceController does not check that the service exists, but reading
    /// DisplayName queries the service manager and throws InvalidOperationException for an unknown
    /// service; that exception and an empty display name both yield null.
    /// </summary>
    private ServiceController GetServiceControllerInstance(string serviceName)
    {
        try
        {
            var controller = new ServiceController(serviceName);
            return string.IsNullOrEmpty(controller.DisplayName) ? null : controller;
        }
        catch (InvalidOperationException)
        {
            // ignored
        }

        return null;
    }
}
