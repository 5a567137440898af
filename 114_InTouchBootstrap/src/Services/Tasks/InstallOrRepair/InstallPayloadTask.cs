/*
 * Installs, updates or repairs each selected bundle app in bundle order through the self-hosted
 * runner, after loading every payload manifest from the extracted repository. Before the apps run,
 * payload apps that were not selected get their GDPR consent set to the session's choice. A
 * progress reporter is also wired up to turn per-app progress into one task percentage. Each
 * processed app's outcome is recorded on the session. The task result comes from the first faulted
 * app, or otherwise from any recorded restart request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Velnonor.Logging;
using GDPR.Core;
using GDPR.Ux;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.IPC.Subscriber.Messaging;
using Semver;
namespace InTouch.Bootstrap.Services.Tasks.InstallOrRepair
{
    internal class InstallPayloadTask : SetupTask, IExecutionTask
    {
        private readonly IBundleAppsManager _session;
        private readonly IFileSystemAdapter _fileSystemAdapter;
        private readonly InTouchSelfHostedRunner _selfHostedRunner;
        private readonly IRegistryAdapter _registryAdapter;
        private readonly IGDPRCoreClient _gdprCoreClient;
        private readonly IMessageAggregator _messageAggregator;
        private IProgressReporter? _progress;
        private Dictionary<string, long>? _appsProgress;
        internal InstallPayloadTask(string taskName, IProcessAdapter processAdapter, IBundleAppsManager session,
            IFileSystemAdapter fileSystemAdapter, IRegistryAdapter registryAdapter, IServiceManager serviceManager, ILogger logger, ICancellationSource cancellationSource, IGDPRCoreClient gdprCoreClient, IMessageAggregator messageAggregator)
            : base(taskName, logger, cancellationSource)
        {
            _session = session;
            _fileSystemAdapter = fileSystemAdapter;
            _registryAdapter = registryAdapter;
            _gdprCoreClient = gdprCoreClient;
            _messageAggregator = messageAggregator;
            // The runner logs through this task's debug log and shares its cancellation source, so
            // a cancel requested on the task is seen inside Run.
            _selfHostedRunner = new InTouchSelfHostedRunner(LogDebug, processAdapter, fileSystemAdapter, _session,
                serviceManager, CancellationSource);
        }

        /// <summary>
        /// Ends progress reporting before killing the host process, which releases the runner's
        /// WaitForExit.
        /// </summary>
        protected override void AbortWork()
        {
            _progress?.EndProgress();
            _selfHostedRunner.AbortWork();
        }

        public override (TaskResult, string[]) DoWork()
        {
            // With nothing selected, no manifests are read and the service is never stopped.
            if (!_session.BundleSelectedApps.Any())
            {
                return (TaskResult.Success, Array.Empty<string>());
            }

            var payloadDictionary = RetrieveAllPayloadManifests();

            UpdateRelatedAppsGDPR(payloadDictionary);
            ConfigureProgressReporting(payloadDictionary);

            _progress!.StartProgress();
            // The last selected app in bundle order gets startService true, so the InTouch service
            // is restarted after it. Last throws if no bundle app is selected.
            var lastApp = _session.Bundle.Apps.Select(app => app.AppName)
                .Last(app => _session.BundleSelectedApps.Contains(app, StringComparer.InvariantCultureIgnoreCase)) ?? string.Empty;

            // ToList materializes the selected apps, but Select stays lazy. FirstOrDefault
            // therefore stops at the first faulted result, and later apps are not run. If no app
            // faults, the default TaskResult is returned.
            var result = _session.Bundle.Apps.Where(app => _session.BundleSelectedApps.Contains(app.AppName))
                .ToList()
                .Select(app =>
                {
                    return _session.Mode switch
                    {
                        SetupMode.Repair => Repair(app.AppName,
                            app.AppName.Equals(lastApp, StringComparison.InvariantCultureIgnoreCase)),
                        SetupMode.Install or SetupMode.Update => Install(app.AppName,
                            app.AppName.Equals(lastApp, StringComparison.InvariantCultureIgnoreCase)),
                        _ => throw new NotSupportedException($"We do not support {_session.Mode} on installation")
                    };
                })
                .FirstOrDefault(result => result.Faulted());

            _progress.EndProgress();
            // A non-Success result becomes Failed. Otherwise, any app recorded with
            // PrerequisiteRequiresRestart makes the overall result PrerequisiteRequiresRestart.
            return (result == TaskResult.Success
                ? _session.BundleSelectedAppsResult.Any(kvp => kvp.Value.Result == TaskResult.PrerequisiteRequiresRestart) ? TaskResult.PrerequisiteRequiresRestart : TaskResult.Success
                : TaskResult.Failed, Array.Empty<string>());
        }

        private void UpdateRelatedAppsGDPR(Dictionary<string, Manifest> payloadDictionary)
        {
            var optInValue = _session.GDPRSelectedOption == GDPRResult.OptIn;
            // Only payload apps absent from the selection are updated. Failures are collected and
            // logged once, and they never fail the task.
            var failedToUpdateGDPR = payloadDictionary.Values
                .Where(m => !_session.BundleSelectedApps.Contains(m.Name, StringComparer.InvariantCultureIgnoreCase))
                .Select(m =>
                {
                    var wasSuccessful = _gdprCoreClient.TryUpdateForCurrentUser(m.Name, optInValue);
                    if (wasSuccessful)
                    {
                        LogDebug($"{m.Name} GDPR updated with success to {(optInValue ? "true" : "false")}");
                    }

                    return (m.Name, wasSuccessful);
                })
                .Where(r => !r.wasSuccessful)
                .Select(r => r.Name)
                .ToList();

            if (failedToUpdateGDPR.Any())
            {
                LogError($"Failed to update GDPR to {optInValue} for: {string.Join(", ", failedToUpdateGDPR)}");
            }
        }

        private void ConfigureProgressReporting(Dictionary<string, Manifest> payloadManifests)
        {
            _appsProgress = _session.BundleSelectedApps
                .ToDictionary(app => app, _ => 0L);

            // The reporter receives all payload manifest names, selected or not.
            _progress = new InTouchActivityProgress(payloadManifests.Select(o => o.Key).ToArray(), Logger,
                _messageAggregator);
    
            // One handler is attached per selected app. Each stores args.Elapsed under its app,
            // then raises the summed progress against a maximum of 100 per app; for example, three
            // selected apps give a maximum of 300.
            _session.BundleSelectedApps.ToList().ForEach(app =>
            {
                ((InTouchActivityProgress)_progress).OnProgress += (_, args) =>
                {
                    _appsProgress[app] = args.Elapsed;

                    var sum = _appsProgress.Sum(x => x.Value);
                    var max = _appsProgress.Count * 100;

                    RaiseTaskProgressed(new ProgressEventArgs(ProgressType.Percent, sum, max, 0, 100));
                };
            });
        }

        private TaskResult Install(string app, bool isLastApp)
        {
            return RunSelfHosted(false, app, isLastApp);
        }

        private Dictionary<string, Manifest> RetrieveAllPayloadManifests()
        {
            var manifestsPaths = _fileSystemAdapter
                .GetFilesOrWaitIfNoneExist(_session.ExtractedPayloadRepositoryManifestsDir, iterationsToPoll: 60)
                .ToList();
            LogDebug(
                $"Found {manifestsPaths.Count} manifest files at {_session.ExtractedPayloadRepositoryManifestsDir}");

            // ToDictionary throws if two manifests share a Name, and its keys compare
            // case-sensitively.
            return manifestsPaths.Select(manifestPath => _fileSystemAdapter.DeserializeManifestFile(manifestPath))
                .ToDictionary(manifest => manifest.Name, manifest => manifest);
        }

        private TaskResult Repair(string app, bool isLastApp)
        {
            var setupManifest = _selfHostedRunner.GetManifestFromExtractedDir(app, _session.ExtractedPayloadRepositoryManifestsDir);
            if (setupManifest == null)
            {
                // A missing manifest counts as Canceled if cancellation was requested, since
                // lookup returns null then, and as Failed otherwise.
                return CancellationSource.IsCanceled ? TaskResult.Canceled : TaskResult.Failed;
            }
            // SemVersionStyles.Any accepts loose forms such as a leading v or missing minor and
            // patch parts. Parse still throws on text it cannot read.
            var setupVersion = SemVersion.Parse(setupManifest.FullVersionName, SemVersionStyles.Any);
            
            var installedVersion = _registryAdapter.VersionFor(app);
            LogDebug($"Comparing versions for {app} in repair context. Installed: {installedVersion}; Setup version: {setupVersion}");

            // With no installed version there is nothing to repair, so the app fails without
            // running the host.
            if (installedVersion == null)
            {
                return TaskResult.Failed;
            }

            // Repair runs only on an exact precedence match. An installed version that is either
            // older or newer than the setup is reported as DowngradeDetected. These early returns
            // skip SetAppResult, so no per-app result is recorded.
            var result = SemVersion.ComparePrecedence(installedVersion, setupVersion) switch
            {
                < 0 => TaskResult.DowngradeDetected,
                > 0 => TaskResult.DowngradeDetected,
                _ => RunSelfHosted(true, app, isLastApp)
            };
            
            return result;
        }

        private TaskResult RunSelfHosted(bool repair, string app, bool startService)
        {
            LogDebug($"Currently installed {app} version {(repair ? "matches" : "is inferior to")} installer's version. Will execute {(repair ? "Repair" : "Install")} operation.");
            // startService is passed on as runServiceAtTheEnd. Every InstallResult other than
            // Success or Canceled maps to Failed.
            var result = _selfHostedRunner.Run(repair, app, _session.ExtractedPayloadRepositoryPath, _session.ExtractedPayloadRepositoryManifestsDir, startService) 
                switch {InstallResult.Success => TaskResult.Success,
                        InstallResult.Canceled => TaskResult.Canceled,
                _ => TaskResult.Failed };

            // Records the outcome on the session, where DoWork later checks for
            // PrerequisiteRequiresRestart.
            _session.SetAppResult(app, result, Array.Empty<string>());
            return result;
        }
    }
}
