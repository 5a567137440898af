using System;
using System.Linq;

namespace InTouch.Domain
{
    /// <summary>
    /// Which installed versions count as failed; the query form translates to SQL.
    /// </summary>
    public static class InstalledVersionExtensions
    {
        private static readonly InstallationStatus[] FailedInstallations = Enum.GetValues<InstallationStatus>()
            .Where(status => status.ToString().Contains("Fail")).ToArray();

        /// <summary>
        /// The intermediate, successful states of the install state machine.
        /// </summary>
        private static readonly InstallationStatus[] RunningInstallations =
        {
            InstallationStatus.ReadyForInstallation, InstallationStatus.InstalledRelatedApps, InstallationStatus.DownloadedFiles,
            InstallationStatus.CreatedVersionFolder, InstallationStatus.FontsInstalled, InstallationStatus.InstalledPreRequisites,
            InstallationStatus.PreRequisitesOperational, InstallationStatus.Installing, InstallationStatus.InProgress
        };

        public static bool IsInstalling(this InstalledVersion version) => RunningInstallations.Contains(version.Status);

        public static bool IsPendingRestart(this InstalledVersion version) => version.Status == InstallationStatus.PreRequisitesRequireRestart;

        public static IQueryable<InstalledVersion> WhereIsPendingRestart(this IQueryable<InstalledVersion> versions) =>
            versions.Where(version => version.Status == InstallationStatus.PreRequisitesRequireRestart);

        /// <summary>
        /// A repair runs the prerequisites again on a version that is already installed, so for a
        /// repair the versions past their prerequisites count as well.
        /// </summary>
        public static IQueryable<InstalledVersion> WhereIsPendingRestartOrOnRepairMode(this IQueryable<InstalledVersion> versions, OperationType operation) =>
            operation == OperationType.Repair
                ? versions.Where(version => version.Status == InstallationStatus.PreRequisitesRequireRestart
                                            || version.Status == InstallationStatus.InstalledPreRequisites
                                            || version.Status == InstallationStatus.PreRequisitesOperational)
                : versions.WhereIsPendingRestart();

        public static IQueryable<InstalledVersion> WhereIsInstalling(this IQueryable<InstalledVersion> versions) =>
            versions.Where(version => RunningInstallations.Contains(version.Status));

        public static IQueryable<InstalledVersion> WhereIsFailure(this IQueryable<InstalledVersion> versions) =>
            versions.Where(version => FailedInstallations.Contains(version.Status));
    }

    /// <summary>
    /// Which staging records count as failed or as still running; the query form translates to SQL.
    /// </summary>
    public static class StagingRecordExtensions
    {
        private static readonly StageStatus[] FailedStages = Enum.GetValues<StageStatus>()
            .Where(status => status.ToString().Contains("Fail") || status.ToString().StartsWith("Error")).ToArray();

        /// <summary>
        /// The intermediate, successful states of the staging state machine.
        /// </summary>
        private static readonly StageStatus[] RunningStages =
        {
            StageStatus.ReadyForStage, StageStatus.SoftLinkedVersion, StageStatus.PostInstallHooksFinished,
            StageStatus.ShortcutsCreated, StageStatus.AppAddedToRegistry, StageStatus.FirewallRulesUpdated,
            StageStatus.Staging
        };

        public static bool IsFailed(this StagingRecord record) => FailedStages.Contains(record.Status);

        public static bool IsStaging(this StagingRecord record) => RunningStages.Contains(record.Status);

        public static IQueryable<StagingRecord> WhereIsFailure(this IQueryable<StagingRecord> records) =>
            records.Where(record => FailedStages.Contains(record.Status));

        public static IQueryable<StagingRecord> WhereIsStaging(this IQueryable<StagingRecord> records) =>
            records.Where(record => RunningStages.Contains(record.Status));
    }

    public static class PreRequisiteResultExtensions
    {
        /// <summary>
        /// A prerequisite that did not install; a pending reboot or restart is not a failure.
        /// </summary>
        public static bool IsFailure(this PreRequisiteResult result) =>
            result is PreRequisiteResult.Failed or PreRequisiteResult.FailedToExecuteBySystem or PreRequisiteResult.RequiresAdminPrivileges;
    }
}
