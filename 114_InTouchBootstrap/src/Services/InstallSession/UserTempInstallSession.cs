/*
 * Holds the state of one setup run: temp extraction paths, selected bundle apps with their
 * results, and the language, mode, EULA, GDPR and reboot situation. The constructor derives the
 * paths from the temp folder, locates the payload archive and asks the reboot manager about
 * pending reboots. If no reboot is pending, saved reboot settings are loaded and consumed to
 * resume an earlier run. FinishStatusAndExtraParameters condenses this state into one final
 * status, and its change is announced when TasksResult is replaced or the cancellation source is
 * cancelled.
 */
namespace InTouch.Bootstrap.Services.InstallSession;

using Velnonor.Logging;
using GDPR.Core;
using GDPR.Ux;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.Win32Registry;
using InTouch.Bootstrap.WPF;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class UserTempInstallSession : PropertyChangedBase, IInstallSessionFinalizer, IInstallSession, IBundleAppsManager, IInstallSessionConfigurator, IUninstallSession, ICultureManagement, IEULAManagement, IGDPRManagement
{
    private readonly RebootDetails? _rebootSettings;
    /// <summary>
    /// Backing field for TasksResult; assign through the property so the finish status change is
    /// announced.
    /// </summary>
    private Dictionary<string, (TaskResult Result, string[] ExtraParameters)> _tasksResult;

    public int Language { get; }

    public bool QuietMode { get; }

    public bool RebootIfNeeded { get; }

    /// <summary>
    /// Reboots happen automatically in interactive runs, and in quiet runs only when RebootIfNeeded
    /// was passed.
    /// </summary>
    public bool ShouldRebootAutomatically => !QuietMode || RebootIfNeeded;

    public bool IsPreviousUninstallExpectingReboot { get; }

    public bool IsExpectingReboot { get; }

    public bool IsLanguageDefined => Language != -1;

    public bool IsBundlePackageMissing { get; }

    public IBundleManager Bundle { get; }
    public UninstallFinishStatus UninstallStatus { get; set; }

    public bool RebootSettingsDefined => _rebootSettings != null;

    public string TempFolderPath { get; }

    public string TempInTouchRootPath { get; }

    public string ExtractedInTouchRepositoryPath { get; }

    public string ExtractedInTouchRepositoryManifestsDir { get; }

    public string ExtractedInTouchRepositoryFilesDir { get; }

    public string ExtractedPayloadRepositoryPath { get; }

    public string ExtractedPayloadRepositoryManifestsDir { get; }

    public string ExtractedPayloadRepositoryFilesDir { get; }

    public string SelfExtractInTouchContentFilePath { get; }

    public string SelfExtractPayloadContentFilePath { get; }

    public string ExtractedInTouchContentPath { get; }

    public string ExtractedPayloadContentPath { get; }

    public InstallerManifest InstallerManifest { get; }
    public string LogsFilePath { get; }

    public SetupMode Mode { get; private set; }

    public event EventHandler<SetupMode> ModeChosen;

    public ICancellationSource CancellationSource { get; private set; } = new CancellationSource();
    /// <summary>
    /// A run counts as rebooted only when saved reboot settings exist and their page is above 0.
    /// Without settings, RebootPage is -1.
    /// </summary>
    public bool IsRebootedExecution => RebootSettingsDefined && _rebootSettings!.RebootPage > 0;

    public bool IsRepairExecution => RebootSettingsDefined && _rebootSettings!.Mode == SetupMode.Repair;

    public int RebootPage => RebootSettingsDefined ? _rebootSettings!.RebootPage : -1;

    public GDPRResult GDPRSelectedOption { get; set; } = GDPRResult.Undefined;

    /// <summary>
    /// Keys are the selected apps; each value starts as Canceled until SetAppResult records another
    /// result.
    /// </summary>
    public IDictionary<string, (TaskResult Result, string[] ExtraParameters)> BundleSelectedAppsResult { get; } =
        new Dictionary<string, (TaskResult Result, string[] ExtraParameters)>();

    public bool IsCultureSelected { get; set; }

    public bool IsEULAAccepted { get; set; }

    public bool IsGDPRSubmitted => GDPRSelectedOption != GDPRResult.Undefined;

    public UserTempInstallSession(
        InstallerManifest installerManifest,
        IBundleManager bundleManager,
        string tempFolderPath,
        string logFolderPath,
        DateTimeOffset scheduledAt,
        int languageOverrideByParameter,
        bool quietMode,
        bool rebootIfNeeded,
        IRebootManager rebootManager,
        ILogger logger,
        IAssetsAdapter internalAssetsAdapter,
        IAssetsAdapter setupAssetsAdapter)
    {
        InstallerManifest = installerManifest;
        Bundle = bundleManager;
        QuietMode = quietMode;
        RebootIfNeeded = rebootIfNeeded;
        TempFolderPath = tempFolderPath;
        LogsFilePath = logFolderPath;
        TasksResult = [];

        // The extraction paths hang off the temp folder, for example
        // temp\IntouchContent\Repository\Manifests, and PayloadContent uses the same layout.
        ExtractedInTouchContentPath = Path.Combine(TempFolderPath, "IntouchContent");
        ExtractedInTouchRepositoryPath = Path.Combine(ExtractedInTouchContentPath, "Repository");
        ExtractedInTouchRepositoryFilesDir = Path.Combine(ExtractedInTouchRepositoryPath, "Files");
        ExtractedInTouchRepositoryManifestsDir = Path.Combine(ExtractedInTouchRepositoryPath, "Manifests");

        ExtractedPayloadContentPath = Path.Combine(TempFolderPath, "PayloadContent");
        ExtractedPayloadRepositoryPath = Path.Combine(ExtractedPayloadContentPath, "Repository");
        ExtractedPayloadRepositoryFilesDir = Path.Combine(ExtractedPayloadRepositoryPath, "Files");
        ExtractedPayloadRepositoryManifestsDir = Path.Combine(ExtractedPayloadRepositoryPath, "Manifests");
        SelfExtractInTouchContentFilePath = internalAssetsAdapter.GetPath("_InTouchContent.7z.001").FullName;

        // A payload archive is needed only when the manifest lists bundles. The copy in the
        // bootstrap's own assets wins over the setup assets, and if neither exists the session is
        // marked so that the finish status reports the missing package.
        if (InstallerManifest.Bundles.Count > 0)
        {
            var payloadContentFilePathOnBootstrapAssets =
                internalAssetsAdapter.GetPath("_PayloadContent.7z.001");

            var payloadContentFilePathOnSetupAssets =
                setupAssetsAdapter.GetPath("_PayloadContent.7z.001");

            if (payloadContentFilePathOnBootstrapAssets.Exists)
            {
                SelfExtractPayloadContentFilePath = payloadContentFilePathOnBootstrapAssets.FullName;
            }
            else if (payloadContentFilePathOnSetupAssets.Exists)
            {
                SelfExtractPayloadContentFilePath = payloadContentFilePathOnSetupAssets.FullName;
            }
            else
            {
                IsBundlePackageMissing = true;
                logger.Error($"Setup will be canceled because bundle package not found at {payloadContentFilePathOnBootstrapAssets.FullName} and {payloadContentFilePathOnSetupAssets.FullName}");
            }
        }

        TempInTouchRootPath = Path.Combine(TempFolderPath, "InTouch");
        // Cancelling announces a change of the finish status so that listeners read it again.
        CancellationSource.Cancelled += (_, _) => NotifyOfPropertyChange(nameof(FinishStatusAndExtraParameters));
        // The language passed as a parameter applies unless saved reboot settings replace it
        // below.
        Language = languageOverrideByParameter;

        IsPreviousUninstallExpectingReboot = rebootManager.IsPreviousUninstallExpectingReboot;
        IsExpectingReboot = rebootManager.IsExpectingReboot(scheduledAt);

        // When a reboot is pending the constructor stops here. Saved reboot settings are neither
        // loaded nor cleared, and the finish status reports the pending reboot.
        if (IsExpectingReboot || IsPreviousUninstallExpectingReboot)
        {
            logger.Debug("Setup will be canceled due to expecting reboot");
            return;
        }

        _rebootSettings = rebootManager.TryLoadRebootSettings();

        if (_rebootSettings != null)
        {
            logger.Debug($"Reboot setting Loaded: {JsonConvert.SerializeObject(_rebootSettings)}");

            // Settings are cleared right after loading so they apply to one resumed run only. The
            // selection, language, mode and GDPR choice are then restored from them.
            rebootManager.ClearRebootSettings();

            SelectApps([.. _rebootSettings.SelectedApps]);
            Language = _rebootSettings.Language;
            Mode = _rebootSettings.Mode;
            GDPRSelectedOption = _rebootSettings.GDPR;
        }
    }

    /// <summary>
    /// Clears the app selection and creates a new cancellation source. Handlers attached to the old
    /// source, including the constructor's, do not carry over to the new one.
    /// </summary>
    public void Reset()
    {
        BundleSelectedAppsResult.Clear();
        CancellationSource = new CancellationSource();
    }

    /// <summary>
    /// Replaces any earlier selection, and every app starts as Canceled with no extra parameters. A
    /// duplicate name in the list makes Dictionary.Add throw.
    /// </summary>
    public void SelectApps(List<string> apps)
    {
        BundleSelectedAppsResult.Clear();
        apps.ForEach(app => BundleSelectedAppsResult.Add(app, (TaskResult.Canceled, [])));
    }

    /// <summary>
    /// The indexer adds an app that was not selected or overwrites its existing result.
    /// </summary>
    public void SetAppResult(string app, TaskResult result, string[] extraParameters) =>
        BundleSelectedAppsResult[app] = (result, extraParameters);

    public void SetMode(SetupMode setupMode)
    {
        Mode = setupMode;
        ModeChosen?.Invoke(this, setupMode);
    }

    /// <summary>
    /// Checks run in priority order and the first match wins: browser temp folder, pending reboots,
    /// missing payload, quiet mode without tasks, the first faulted task, a Windows update restart,
    /// a prerequisite restart, then success. For example, one faulted task plus one
    /// PrerequisiteRequiresRestart task reports the faulted task's converted status.
    /// </summary>
    public (SetupFinishStatus Status, string[] ExtraParameters) FinishStatusAndExtraParameters
    {
        get
        {
            if (BrowserManager.IsRunningFromTempFolder)
            {
                return (SetupFinishStatus.ExecutionFromBrowserTempFolderIsDenied, []);
            }

            if (IsPreviousUninstallExpectingReboot)
            {
                return (SetupFinishStatus.PreviousUninstallRequiresReboot, []);
            }

            if (IsExpectingReboot)
            {
                return (SetupFinishStatus.WaitingForReboot, []);
            }

            if (IsBundlePackageMissing)
            {
                return (SetupFinishStatus.FailedPayloadPackageNotFound, []);
            }

            if (QuietMode && TasksResult.Count == 0)
            {
                return (SetupFinishStatus.QuietModeNotSupported, []);
            }

            // FirstOrDefault on value tuples yields (default, null) when nothing matches, which is
            // what the following check compares against.
            var failedTask =
                TasksResult
                    .Where(r => r.Value.Result.Faulted())
                    .Select(r => r.Value)
                    .FirstOrDefault();

            if ((failedTask.Result != default) || (failedTask.ExtraParameters != default))
            {
                return (failedTask.Result.ConvertToSetupFinishStatus(), failedTask.ExtraParameters);
            }

            if (TasksResult.Any(r => r.Value.Result == TaskResult.WindowsUpdatesRequiresRestart))
            {
                return (SetupFinishStatus.WindowsUpdatesRequiresRebootToContinue, []);
            }

            var prerequisiteFailed = TasksResult.Where(r => r.Value.Result == TaskResult.PrerequisiteRequiresRestart)
                .Select(r => r.Value)
                .FirstOrDefault();

            if ((prerequisiteFailed.Result != default) || (prerequisiteFailed.ExtraParameters != default))
            {
                return (SetupFinishStatus.PrerequisitesRequiresRebootToContinue, prerequisiteFailed.ExtraParameters);
            }

            return (SetupFinishStatus.Succeeded, []);
        }
    }

    public PageRequiringReboot PageRequiringReboot { get; set; }

    public IReadOnlyCollection<string> BundleSelectedApps => BundleSelectedAppsResult.Keys.ToList();

    public int SelectedLanguageLcid { get; set; }

    /// <summary>
    /// Assigning a new dictionary raises the finish status change, but adding entries to the
    /// current dictionary does not.
    /// </summary>
    public Dictionary<string, (TaskResult Result, string[] ExtraParameters)> TasksResult
    {
        get => _tasksResult;
        set
        {
            _tasksResult = value;
            NotifyOfPropertyChange(nameof(FinishStatusAndExtraParameters));
        }
    }
}
