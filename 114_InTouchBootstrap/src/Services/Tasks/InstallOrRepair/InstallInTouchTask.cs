/*
 * Runs the InTouch install step: it closes any running InTouch UI, starts percent reporting, picks
 * a fresh install or a repair/upgrade from the session mode, and hands the work to
 * InTouchSelfHostedRunner. The runner's InstallResult is then mapped to a TaskResult. In repair
 * mode the version in the extracted setup manifest is compared with the installed service version,
 * and the result chooses downgrade handling, a repair or an upgrade. Percent events from
 * InTouchActivityProgress are re-raised as task progress until the task ends or is aborted.
 */
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;
using InTouch.IPC.Subscriber.Messaging;
using Semver;

namespace InTouch.Bootstrap.Services.Tasks.InstallOrRepair
{
    internal class InstallInTouchTask : SetupTask, IExecutionTask
    {
        private readonly IInstallSession _session;
        private readonly IProcessAdapter _processAdapter;
        private readonly IProgressReporter _progress;
        private readonly InTouchSelfHostedRunner _selfHostedRunner;

        internal InstallInTouchTask(string taskName, IInstallSession session, IProcessAdapter processAdapter, IFileSystemAdapter fileSystemAdapter, ILogger logger, IServiceManager serviceManager, IMessageAggregator messageAggregator, ICancellationSource cancellationSource)
            : base(taskName, logger, cancellationSource)
        {
            _session = session;
            _processAdapter = processAdapter;

            // Only the app named "InTouch" is tracked, and each percent event it raises is
            // forwarded unchanged through RaiseTaskProgressed.
            _progress = new InTouchActivityProgress(new[] { "InTouch" }, Logger, messageAggregator);
            ((InTouchActivityProgress)_progress).OnProgress += (_, args) => RaiseTaskProgressed(args);
            _selfHostedRunner = new InTouchSelfHostedRunner(msg => LogDebug(msg), _processAdapter, fileSystemAdapter, _session, serviceManager, CancellationSource);
        }

        protected override void AbortWork()
        {
            _progress.EndProgress();
            // Progress ends before the runner is aborted, so the message subscription is released
            // even while the runner stops.
            _selfHostedRunner.AbortWork();
        }

        public override (TaskResult, string[]) DoWork()
        {
            // The UI is closed before progress starts, so the percent stream begins with the
            // installation itself.
            CloseInTouchUiIfOpen();
            _progress.StartProgress();
            // An undefined mode is handled as a fresh install.
            var result = _session.Mode switch
            {
                SetupMode.Undefined or SetupMode.Install => Install(),
                SetupMode.Repair => RepairOrUpgrade(),
                _ => throw new NotSupportedException($"{_session.Mode} is not supported during installation"),
            };
            _progress.EndProgress();
            // No extra strings are returned; only the TaskResult carries the outcome.
            return (result, Array.Empty<string>());
        }

        private void CloseInTouchUiIfOpen()
        {
            // Close the UI used to launch the setup process
            _processAdapter.KillRunningInTouchUiInstances();
        }

        private TaskResult Install() => RunSelfHosted(repair: false);

        private TaskResult RepairOrUpgrade()
        {
            // If no manifest comes back, the task ends as Canceled when cancellation was requested
            // and as Failed otherwise; no versions are compared.
            var setupManifest = _selfHostedRunner.GetManifestFromExtractedDir(nameof(InTouch), _session.ExtractedInTouchRepositoryManifestsDir);
            if (setupManifest == null)
            {
                return CancellationSource.IsCanceled ? TaskResult.Canceled : TaskResult.Failed;
            }
            // Both versions are parsed with SemVersionStyles.Any, the most lenient style, so forms
            // such as a missing patch number are accepted.
            var setupInTouchVersion = SemVersion.Parse(setupManifest.FullVersionName, SemVersionStyles.Any);
            var currentInstalledVersion = SemVersion.Parse(InTouchService.Version, SemVersionStyles.Any);
            LogDebug($"Comparing versions in repair context. Installed: {currentInstalledVersion}; Setup version: {setupInTouchVersion}");
            // Precedence ignores build metadata. For example, setup 1.2.0 against installed 1.3.0
            // gives a negative value and takes the downgrade branch.
            if (SemVersion.ComparePrecedence(setupInTouchVersion, currentInstalledVersion) < 0)
            {
                // A downgrade inside a defined bundle counts as Success and nothing is installed;
                // outside a bundle it stops with DowngradeDetected.
                return _session.Bundle.IsDefined ? TaskResult.Success : TaskResult.DowngradeDetected;
            }
            // Equal versions run a repair; reaching this line otherwise means the setup version is
            // higher, so the runner performs an upgrade.
            var repair = setupInTouchVersion == currentInstalledVersion;
            LogDebug(repair ? "Currently installed InTouch version matches installer's version. Will execute Repair." : "Installer version is greater than current version. Will perform Upgrade.");
            return RunSelfHosted(repair: repair);
        }

        private TaskResult RunSelfHosted(bool repair)
        {
            // The last argument is true only when no bundle is defined in the session.
            var result = _selfHostedRunner.Run(repair, nameof(InTouch), _session.ExtractedInTouchRepositoryPath, _session.ExtractedInTouchRepositoryManifestsDir, !_session.Bundle.IsDefined);
            // Any result other than Success or Canceled becomes Failed.
            return result switch
            {
                InstallResult.Success => TaskResult.Success,
                InstallResult.Canceled => TaskResult.Canceled,
                _ => TaskResult.Failed
            };
        }
    }
}
