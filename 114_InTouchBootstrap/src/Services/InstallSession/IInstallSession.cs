/*
 * Read-only view of one setup run's shared state. It exposes temp and extraction paths for both
 * the InTouch content and the payload, along with the installer manifest, bundle, log file and
 * cancellation source. It also exposes the run's mode, finish status, reboot flags, consent state
 * (culture, EULA, GDPR), language and quiet-mode options. Writing is mostly left to derived
 * interfaces: IInstallSessionConfigurator sets the mode, IBundleAppsManager records app selections
 * and results, and IInstallSessionFinalizer sets task results.
 */
using GDPR.Ux;

namespace InTouch.Bootstrap.Services.InstallSession
{
    public interface IInstallSession
    {
        string TempFolderPath { get; }

        string TempInTouchRootPath { get; }

        string ExtractedInTouchRepositoryPath { get; }

        string ExtractedInTouchRepositoryManifestsDir { get; }

        string ExtractedInTouchRepositoryFilesDir { get; }

        string ExtractedPayloadRepositoryPath { get; }

        string ExtractedPayloadRepositoryManifestsDir { get; }

        string SelfExtractInTouchContentFilePath { get; }

        string SelfExtractPayloadContentFilePath { get; }

        string ExtractedInTouchContentPath { get; }

        string ExtractedPayloadContentPath { get; }

        InstallerManifest InstallerManifest { get; }
        IBundleManager Bundle { get; }

        string LogsFilePath { get; }

        ICancellationSource CancellationSource { get; }

        (SetupFinishStatus Status, string[] ExtraParameters) FinishStatusAndExtraParameters { get; }

        PageRequiringReboot PageRequiringReboot { get; set; }

        int SelectedLanguageLcid { get; set; }
        SetupMode Mode { get; }
        /// <summary>
        /// The event argument is the chosen SetupMode.
        /// </summary>
        event EventHandler<SetupMode> ModeChosen;

        /// <summary>
        /// Apps selected to be installed in a bundle
        /// </summary>
        IReadOnlyCollection<string> BundleSelectedApps { get; }

        /// <summary>
        /// Result for apps selected
        /// </summary>
        IDictionary<string, (TaskResult Result, string[] ExtraParameters)> BundleSelectedAppsResult { get; }

        bool IsPreviousUninstallExpectingReboot { get; }

        /// <summary>
        /// Plain int, matching the rebootPage parameter of IRebootManager.ScheduleReboot.
        /// </summary>
        int RebootPage { get; }

        bool IsExpectingReboot { get; }


        bool IsRebootedExecution { get; }

        bool IsRepairExecution { get; }

        bool IsCultureSelected { get; }

        bool IsEULAAccepted { get; }

        bool IsGDPRSubmitted { get; }

        GDPRResult GDPRSelectedOption { get; }

        int Language { get; }

        bool QuietMode { get; }

        bool RebootIfNeeded { get; }

        bool ShouldRebootAutomatically { get; }

        bool IsLanguageDefined { get; }

        void Reset();
    }
}
