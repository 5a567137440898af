/*
 * Shared validation for install requests: it returns a result code and, when the install may go
 * on, the manifest to use. Handle runs its steps in a fixed order and stops at the first one that
 * rejects: argument checks, the subclass's operation check, the subclass's remote manifest lookup,
 * then the recorded installation status for that manifest's name and full version. A Staged status
 * hands off to the staging status. The in-progress states report Installing, the finished and
 * failed states listed allow the install, and pending or absent versions are compared with the
 * installed ones. Subclasses supply CanExecuteOperation and ExistsRemoteManifest and may override
 * ValidArguments and CanResumeStageFromFailure.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Extensions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Workflows.Services.OperationManager;
using MediatR;

namespace InTouch.Workflows.MediatR.Queries;

/// <summary>
/// The manifest in the result tuple is set for CanProceedWithInstallation and for the three
/// outcomes of the version comparison; every other result carries null.
/// </summary>
public abstract class ValidateInstallQueryHandler<T> : IQueryHandler<T, (ValidateInstallResult, Manifest?)> where T : ValidateInstallQuery
{
    /// <summary>
    /// Protected so that subclasses send their own queries through the same mediator.
    /// </summary>
    protected readonly IMediator MediatR;
    protected readonly IManageRunningOperations OperationsManager;
    /// <summary>
    /// Used here only when the installation status is Failing or PreRequisitesRequireRestart.
    /// </summary>
    private readonly IHealingRepository _healingRepository;

    /// <summary>
    /// The first item says whether the request may run now; the second is the result Handle returns
    /// when it may not.
    /// </summary>
    protected abstract (bool, ValidateInstallResult) CanExecuteOperation(T payload);
    /// <summary>
    /// On true, Handle treats the output manifest as non-null and passes it on with the
    /// null-forgiving operator.
    /// </summary>
    protected abstract bool ExistsRemoteManifest(T payload, CancellationToken cancellationToken, bool checkLatest, out Manifest? manifest);

    protected ValidateInstallQueryHandler(IMediator mediatR, IManageRunningOperations operationsManager, IHealingRepository healingRepository)
    {
        MediatR = mediatR;
        OperationsManager = operationsManager;
        _healingRepository = healingRepository;
    }

    public async Task<(ValidateInstallResult, Manifest?)> Handle(T payload, CancellationToken cancellationToken)
    {
        // On failure, ValidArguments has already filled the tuple with the rejection code and a
        // null manifest.
        if (!ValidArguments(payload, out var packageResult))
        {
            return packageResult;
        }

        var (canExecuteOperation, operationResult) = CanExecuteOperation(payload);
        if (!canExecuteOperation)
        {
            return (operationResult, default);
        }

        if (!ExistsRemoteManifest(payload, cancellationToken, payload.CheckLatestRelated, out var manifest))
        {
            return (ValidateInstallResult.ManifestNotFound, default);
        }

        return await ValidationAgainstInstallation(payload, cancellationToken, manifest!);
    }

    protected virtual bool ValidArguments(T payload, out (ValidateInstallResult, Manifest?) valueTuple)
    {
        // The app name is checked before the channel, so a request missing both reports
        // AppNameInvalid.
        if (string.IsNullOrEmpty(payload.AppName))
        {
            valueTuple = (ValidateInstallResult.AppNameInvalid, default);
            return false;
        }

        if (string.IsNullOrEmpty(payload.Channel))
        {
            valueTuple = (ValidateInstallResult.ChannelInvalid, default);
            return false;
        }

        // Callers ignore this value when the method returns true; it is set only because C#
        // requires every out parameter to be assigned.
        valueTuple = (ValidateInstallResult.CanProceedWithInstallation, default);

        return true;
    }

    private async Task<(ValidateInstallResult, Manifest?)> ValidationAgainstInstallation(T payload, CancellationToken cancellationToken, Manifest manifest)
    {
        // The status is looked up by the manifest's name and full version, not by the request, so
        // when the subclass returns a newer manifest it is that newer version that gets checked.
        var installationStatus = await MediatR.Send(new InstallationStatusQuery(manifest.Name, manifest.FullVersionName), cancellationToken);

        switch (installationStatus)
        {
            // A Staged version needs the finer staging status to tell an unfinished stage apart
            // from one that can be resumed.
            case InstallationStatus.Staged:
                return await ValidationAgainstStaging(payload, cancellationToken, manifest);
            case InstallationStatus.Downloading:
            case InstallationStatus.DownloadingPrerequisites:
            case InstallationStatus.Installing:
            case InstallationStatus.InstallingSilent:
            case InstallationStatus.InstallingPrerequisites:
            case InstallationStatus.InstallingWithProxy:
            case InstallationStatus.ReadyForInstallation:
            case InstallationStatus.InstalledRelatedApps:
            case InstallationStatus.DownloadedFiles:
            case InstallationStatus.CreatedVersionFolder:
            case InstallationStatus.FontsInstalled:
            case InstallationStatus.InstalledPreRequisites:
            case InstallationStatus.PreRequisitesOperational:
                return (ValidateInstallResult.Installing, default);
            case InstallationStatus.Installed:
            case InstallationStatus.DownloadingFailed:
            case InstallationStatus.InstallingFailed:
            case InstallationStatus.InstallingSuccessfully:
            case InstallationStatus.Uninstalling:
            case InstallationStatus.UninstallingFailed:
            case InstallationStatus.UninstallingSuccessfully:
            case InstallationStatus.DownloadingPrerequisitesFailed:
            case InstallationStatus.DownloadingPrerequisitesSuccessfully:
            case InstallationStatus.InstallingPrerequisitesFailed:
            case InstallationStatus.InstallingPrerequisitesSuccessfully:
            case InstallationStatus.InstallingInProxyFailed:
            case InstallationStatus.FailedToRemoveApp:
            case InstallationStatus.FailedToInstallRelatedApps:
            case InstallationStatus.FailedToRemoveRelatedAppsLink:
            case InstallationStatus.FailedToDownloadFiles:
            case InstallationStatus.FailedToRemoveOrphanFiles:
            case InstallationStatus.FailedToCreateVersionFolder:
            case InstallationStatus.FailedToRemoveVersionFolder:
            case InstallationStatus.FailedToInstallFonts:
            case InstallationStatus.FailedToRemoveFonts:
            case InstallationStatus.FailedToInstallPreRequisites:
            case InstallationStatus.FailedToRemovePreRequisitesLog:
            case InstallationStatus.FailedToApplyRetentionPolicy:
                return (ValidateInstallResult.CanProceedWithInstallation, manifest);
            // A failing install, or one waiting on a prerequisite restart, may go on only if the
            // healing repository says it can resume from the prerequisite step for this operation
            // type; otherwise the result is RestartRequired.
            case InstallationStatus.Failing:
            case InstallationStatus.PreRequisitesRequireRestart:
                return _healingRepository.CanResumeFromPreRequisiteInstallation(manifest.Name, manifest.FullVersionName, payload.OperationContext.ConvertToOperationType())
                    ? (ValidateInstallResult.CanProceedWithInstallation, manifest)
                    : (ValidateInstallResult.RestartRequired, default);
            // For a pending version, the answer depends on how it compares with what is installed.
            // Only the three listed outcomes block the request. Any other answer proceeds.
            // A version the library has no record of reads as Removed, and one whose install was
            // rolled back as NotInstalled: both are compared with the installed versions as well.
            case InstallationStatus.Removed:
            case InstallationStatus.NotInstalled:
            case InstallationStatus.Pending:
                var installVersionStatus = await MediatR.Send(new CanInstallAppVersionQuery(manifest.Name, manifest.FullVersionName), cancellationToken);
                return installVersionStatus switch
                {
                    InstallVersionStatus.LowerVersion => (ValidateInstallResult.VersionDowngradeRejected, manifest),
                    InstallVersionStatus.HigherAlreadyInstalled => (ValidateInstallResult.HigherVersionAlreadyInstalled, manifest),
                    InstallVersionStatus.AlreadyInstalled => (ValidateInstallResult.AlreadyInstalled, manifest),
                    _ => (ValidateInstallResult.CanProceedWithInstallation, manifest)
                };
            // An InstallationStatus value not listed above throws instead of falling back to a
            // result.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private async Task<(ValidateInstallResult, Manifest?)> ValidationAgainstStaging(T payload, CancellationToken cancellationToken, Manifest manifest)
    {
        // Staging status is keyed by name, full version and channel, so the same version on
        // another channel is looked up separately.
        var stageStatus = await MediatR.Send(new GetStagingStatusQuery(manifest.Name, manifest.FullVersionName, manifest.Channel), cancellationToken);

        switch (stageStatus)
        {
            // Every state of an unfinished stage reports Staging with no manifest.
            case StageStatus.Pending:
            case StageStatus.Downloading:
            case StageStatus.Downloaded:
            case StageStatus.Installing:
            case StageStatus.PreRequisiteInstalling:
            case StageStatus.PreRequisiteInstalled:
            case StageStatus.BinariesInstalling:
            case StageStatus.Staged:
                return (ValidateInstallResult.Staging, default);
            // A completed stage counts as already installed and carries no manifest.
            case StageStatus.Installed:
                return (ValidateInstallResult.AlreadyInstalled, default);
            // Unknown, Cancelled and every terminal success or failure state of a stage go to the
            // resume check.
            case StageStatus.Unknown:
            case StageStatus.DownloadFailed:
            case StageStatus.DownloadSuccessfully:
            case StageStatus.InstallSuccessfully:
            case StageStatus.InstallFailed:
            case StageStatus.PreRequisitesInstallFailed:
            case StageStatus.PreRequisiteInstalledSuccessfully:
            case StageStatus.BinariesInstallFailed:
            case StageStatus.BinariesInstalledSuccessfully:
            case StageStatus.StagingFailed:
            case StageStatus.StagingSuccessfully:
            case StageStatus.Cancelled:
                return await CanResumeStageFromFailure(payload, manifest, cancellationToken);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Virtual so the related-app handler can first treat a valid staged version as installed; here
    /// CanStageVersionQuery alone chooses between proceeding with the manifest and
    /// VersionDowngradeRejected with null.
    /// </summary>
    protected virtual async Task<(ValidateInstallResult, Manifest?)> CanResumeStageFromFailure(T payload, Manifest manifest, CancellationToken cancellationToken)
    {
        return await MediatR.Send(new CanStageVersionQuery(manifest.Name, manifest.FullVersionName), cancellationToken)
            ? (ValidateInstallResult.CanProceedWithInstallation, manifest)
            : (ValidateInstallResult.VersionDowngradeRejected, default);
    }
}
