/*
 * Runs the InTouch service executable from the session's temp folder as a hidden setup or repair
 * host for one app. Run stops the installed InTouch service and builds command-line arguments from
 * the app's extracted manifest. It then waits for the host process, maps its exit code to an
 * InstallResult and decides whether to restart the service. AbortWork kills the host started by
 * the latest Run. The shared cancellation source is polled before and after the process runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Velnonor.Logging;
using InTouch.Bootstrap.Configurations;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.Bootstrap.Services.Tasks.InstallOrRepair;

internal class InTouchSelfHostedRunner
{
    /// <summary>
    /// Host exit codes counted as success. Any other code, or no process at all, means Failed.
    /// </summary>
    private readonly ICollection<int> _acceptableExitCodes = [0, 5, 6];
    private readonly Action<string> _logAction;
    private readonly IProcessAdapter _processAdapter;
    private readonly IFileSystemAdapter _fileSystemAdapter;
    private readonly IServiceManager _serviceManager;
    private readonly ICancellationSource _cancellationSource;
    /// <summary>
    /// Holds the host from the latest Run so AbortWork can kill it. It stays null until a process
    /// is created.
    /// </summary>
    private IProcess? _selfHostedRunner;
    private readonly FileInfo _serviceExe;

    public InTouchSelfHostedRunner(Action<string> logAction, IProcessAdapter processAdapter, IFileSystemAdapter fileSystemAdapter, IInstallSession session, IServiceManager serviceManager, ICancellationSource cancellationSource)
    {
        _cancellationSource = cancellationSource;
        _logAction = logAction;
        _processAdapter = processAdapter;
        _fileSystemAdapter = fileSystemAdapter;
        _serviceManager = serviceManager;
        var inTouchDir = Path.Combine(Path.Combine(session.TempFolderPath, "InTouch"), "inTouch.service");
        _serviceExe = new FileInfo(Path.Combine(inTouchDir, "InTouch.Service.exe"));
    }

    public InstallResult Run(bool isRepair, string app, string extractedRepositoryPath, string extractedRepositoryManifestsPath, bool runServiceAtTheEnd = false)
    {
        // The running service must stop before the host runs. If it cannot be stopped, Run fails
        // without trying to restart it.
        if (!_serviceManager.Stop("InTouch"))
        {
            _logAction($"Could not stop InTouch service currently running to install {app}");
            return InstallResult.Failed;
        }

        // Arguments are built before the cancel check, and manifest lookup returns null once
        // canceled. Because of that order, the check below reports Canceled rather than the Failed
        // that an empty argument string would give.
        var args = GetServiceHostArguments(isRepair, app, extractedRepositoryPath, extractedRepositoryManifestsPath);
        _logAction($"Will execute InTouch {(isRepair ? "repair" : "setup")} host {_serviceExe.FullName} with args ({args})");

        if (_cancellationSource.IsCanceled)
        {
            return ResumeInTouchServiceAndReturnInstallResult(app, isRepair, runServiceAtTheEnd, InstallResult.Canceled);
        }

        if (string.IsNullOrEmpty(args))
        {
            return ResumeInTouchServiceAndReturnInstallResult(app, isRepair, runServiceAtTheEnd, InstallResult.Failed);
        }

        _selfHostedRunner = _processAdapter.CreateAndStartProcess(new ProcessStartInfo
        {
            CreateNoWindow = true,
            WorkingDirectory = _serviceExe.Directory?.FullName ?? string.Empty,
            Arguments = args,
            FileName = _serviceExe.FullName,
            WindowStyle = ProcessWindowStyle.Hidden
        });
        // Blocks until the host exits, including when AbortWork kills it from another thread.
        _selfHostedRunner?.WaitForExit();
        _logAction($"InTouch {(isRepair ? "repair" : "setup")} exited with {_selfHostedRunner?.ExitCode}");
        // Cancellation takes precedence over the exit code. A missing process yields -1, which is
        // not an acceptable code.
        var result = _cancellationSource.IsCanceled
            ? InstallResult.Canceled
            : _acceptableExitCodes.Contains(_selfHostedRunner?.ExitCode ?? -1)
                ? InstallResult.Success
                : InstallResult.Failed;

        return ResumeInTouchServiceAndReturnInstallResult(app, isRepair, runServiceAtTheEnd, result);
    }

    private InstallResult ResumeInTouchServiceAndReturnInstallResult(string app, bool isRepair, bool runServiceAtTheEnd, InstallResult result)
    {
        // Restart when asked, after any unsuccessful repair, or after an unsuccessful install of
        // an app other than InTouch. For example, a failed InTouch install with runServiceAtTheEnd
        // false leaves the service stopped.
        var shouldRestartService = runServiceAtTheEnd
                                   || (isRepair && result != InstallResult.Success)
                                   || (!isRepair && result != InstallResult.Success && !"InTouch".Equals(app, StringComparison.InvariantCultureIgnoreCase));
        
        if (shouldRestartService)
        {
            _serviceManager.Restart("InTouch");
        }

        return result;
    }

    public void AbortWork()
    {
        _selfHostedRunner?.Kill();
    }

    public Manifest? GetManifestFromExtractedDir(string app, string extractedRepositoryManifestsPath)
    {
        // Returns null when canceled, and callers read that null as missing or canceled.
        if ( _cancellationSource.IsCanceled ) return default;
        
        var manifestPaths = _fileSystemAdapter
            .GetFilesOrWaitIfNoneExist(extractedRepositoryManifestsPath, iterationsToPoll: 60)
            .ToList();
        _logAction($"Found {manifestPaths.Count} manifest files at {extractedRepositoryManifestsPath}");

        // Select is lazy, so files are deserialized only until the first manifest whose Name
        // matches app, ignoring case.
        var manifest = manifestPaths
            .Select(manifestPath => _fileSystemAdapter.DeserializeManifestFile(manifestPath))
            .FirstOrDefault(manifest => string.Equals(manifest.Name, app, StringComparison.InvariantCultureIgnoreCase));
        _logAction((manifest == null ? "Not found" : "Found") + $" {app} manifest files");
        return manifest;
    }

    private string GetServiceHostArguments(bool isRepair, string app, string extractedRepositoryPath, string extractedRepositoryManifestsPath)
    {
        var repairOrInstall = isRepair ? "repair" : "setup";
        var skipPrerequisites = !isRepair && Configurations.Conventions.IsInTouch(app) ? " --skipprerequisites" : string.Empty;
        var repairRelatedApps = isRepair ? " --repairRelatedApps" : string.Empty;
        var manifest = GetManifestFromExtractedDir(app, extractedRepositoryManifestsPath);
        if (manifest == null) return string.Empty;

        // For example, installing an app Foo for which IsInTouch is false, with manifest channel
        // stable and version 1.2.3, gives: setup --disableAutoUpdates --app "Foo" --channel
        // "stable" --version "1.2.3" --cache "<extracted path>".
        return
            $"{repairOrInstall}{skipPrerequisites}{repairRelatedApps} --disableAutoUpdates --app \"{app}\" --channel \"{manifest!.Channel}\" --version \"{manifest.FullVersionName}\" --cache \"{ extractedRepositoryPath }\"";
    }
}
