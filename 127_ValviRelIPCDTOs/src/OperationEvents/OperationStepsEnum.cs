namespace InTouch.IPC.DTOs.OperationEvents
{
    /// <summary>
    /// An enumerator representing steps in the workflow 
    /// </summary>
    public enum OperationStepsEnum
    {
        /// <summary>
        /// No operation
        /// </summary>
        NoOp,

        /// <summary>
        /// Installing related apps
        /// </summary>
        InstallRelatedApps,

        /// <summary>
        /// Downloading manifest, files, and validating them
        /// </summary>
        DownloadFilesFromManifest,
        
        /// <summary>
        /// Creating the new version folder
        /// </summary>
        CreateNewVersionFolder,

        /// <summary>
        /// Installing fonts
        /// </summary>
        InstallFonts,
        
        /// <summary>
        /// Installing prerequisites
        /// </summary>
        InstallPreRequisites,
        
        /// <summary>
        /// Checking whether a restart is required
        /// </summary>
        CheckRestartRequirement,
        
        /// <summary>
        /// Applying the retention policy
        /// </summary>
        ApplyRetentionPolicy,
        
        /// <summary>
        /// Make generic remove operation calls
        /// </summary>
        RemoveInstalledApp,
        
        /// <summary>
        /// Removing links for related apps
        /// </summary>
        RemoveRelatedAppsLink,
        
        /// <summary>
        /// Removing orphan files
        /// </summary>
        RemoveOrphanFiles,
        
        /// <summary>
        /// Removing the version folder
        /// </summary>
        RemoveVersionFolder,
        
        
        /// <summary>
        /// Removing fonts
        /// </summary>
        RemoveFonts,

        /// <summary>
        /// Removing prreequisite log files
        /// </summary>
        RemovePreRequisitesLog,
        
        /// <summary>
        /// Activates the staged version of the application
        /// </summary>
        PrepareToStage,
        
        /// <summary>
        /// Creates the required link to staged version
        /// </summary>
        SoftLinkVersionFolder,
        
        /// <summary>
        /// Runs post install hooks
        /// </summary>
        AddPostInstallHooks,

        /// <summary>
        /// Creates required shortcuts
        /// </summary>
        CreateShortcuts,
        
        /// <summary>
        /// Adds App to Add/Remove Programs
        /// </summary>
        AddAppToRegistry,
        
        /// <summary>
        /// Creates required firewall rules
        /// </summary>
        UpdateFirewallRules,

        /// <summary>
        /// Configures and starts a Windows Service
        /// </summary>
        InstallWindowsService,
        
        /// <summary>
        /// Method for removing the staged app
        /// </summary>
        RemoveStagedApp,
        
        /// <summary>
        /// Removing the version folder link
        /// </summary>
        UnlinkVersion,
        
        /// <summary>
        /// Executing required post install hooks
        /// </summary>
        RemovePostInstallHooks,
        
        /// <summary>
        /// Cleaning up previously created shortcuts
        /// </summary>
        RemoveShortcuts,
        
        /// <summary>
        /// Removing Windows registry entry
        /// </summary>
        RemoveAppFromRegistry,
        
        /// <summary>
        /// Removing required firewall rules
        /// </summary>
        RemoveFirewallRules,

        /// <summary>
        /// Remove Windows Service
        /// </summary>
        RemoveWindowsService,
        
        /// <summary>
        /// Update currently installed applications in this system
        /// </summary>
        UpdateApplications,

        /// <summary>
        /// Delays for application update: Checks time since last connection
        /// </summary>
        WaitTillNextUpdate,
        
        /// <summary>
        /// Stop the service from doing automatic updates
        /// </summary>
        StopAutoUpdates,
        
        /// <summary>
        /// Call the events after old process termination
        /// </summary>
        HealRunningOperations,
        
        /// <summary>
        /// Values have no explicit numbers, so each step's integer is its position in this list;
        /// inserting or reordering members changes the numbers that sender and receiver exchange.
        /// </summary>
        HealRepository,
        
        /// <summary>
        /// These last members have no summary text, so their meaning rests on the names alone.
        /// </summary>
        ResumePendingRestarts,

        PurgeOrphanFiles,
        
        /// <summary>
        /// Adding new steps at the end keeps the numbers of existing steps unchanged.
        /// </summary>
        PurgeInvalidFiles,
        // Members the services, the app and the setup report that the first list lacked.
        AcquireLicense,
        AddingShortcuts,
        AddingVersionFolder,
        ApplicationInstall,
        ApplyChangeOperations,
        ApplyUpdateFiles,
        Applying,
        ApplyingFinished,
        BackingUp,
        Backingup,
        BackupCanceling,
        BackupFinished,
        BackupRestoring,
        CheckForUpdates,
        CheckRestartRequired,
        Checking,
        CheckingPrerequisites,
        CleanupHotUpdate,
        CleanupWorkingFiles,
        Configuring,
        CreatingServices,
        Download,
        DownloadRemoteManifestFile,
        DuplicateManifestFiles,
        ExpandingArchive,
        ExtractingFinished,
        ExtractingZip,
        FinalizingSetup,
        Finished,
        GetAvailableDisksSpace,
        HealingStep1,
        HealingStep2,
        HealingStep3,
        HealingStep4,
        HealingStep5,
        HealingStep6,
        Install,
        InstallSqLite,
        Installing,
        LocalPackage,
        Migrated,
        MigratingFiles,
        MigrationCheck,
        None,
        NotStarted,
        PackageNotFound,
        PrepareFinished,
        PrepareRollback,
        Preparing,
        Prerequisite,
        ProcessUpdateFilesSize,
        Purging,
        Removing,
        Restart,
        Restoring,
        RunningPostInstallHooks,
        ServiceRunning,
        ServiceStarting,
        SettingSettings,
        StartingService,
        StepStopping,
        SystemConfigurationBackup,
        Unpacked,
        Unpacking,
        UpdateProduct,
        UpdatingFirewallRules,
        UpdatingRegistry,
        UpdatingSchema,
        Validating,
        WaitingInQueue
    }
}
