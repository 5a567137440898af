/*
 * Specializes install validation for a related app that must reach at least a minimum version. The
 * request is rejected when the staged version already meets that minimum, or when another
 * operation on the app blocks it. The manifest is either the one from the first lookup, when that
 * is new enough, or the one for the exact minimum version. A version that is already staged and
 * valid counts as installed before the base resume check runs.
 */
using System;
using System.Linq;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesClient.MediatR.Queries;
using InTouch.DTO;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.Services.OperationManager;
using MediatR;
using Semver;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateRelatedAppInstallQueryHandler : ValidateInstallQueryHandler<ValidateRelatedAppInstallQuery>
{
    private readonly IStageRepository _stageRepository;

    public ValidateRelatedAppInstallQueryHandler(IMediator mediatR, IManageRunningOperations operationsManager, IHealingRepository healingRepository, IStageRepository stageRepository) 
        : base(mediatR, operationsManager, healingRepository)
    {
        _stageRepository = stageRepository;
    }

    protected override (bool, ValidateInstallResult) CanExecuteOperation(ValidateRelatedAppInstallQuery payload)
    {
        // With no staged entry the version defaults to 0.0.0, so any real minimum compares higher.
        // SingleOrDefault throws if the repository returns more than one staged entry for the app.
        var stagedApp = _stageRepository.GetStagedApplications(payload.AppName).SingleOrDefault()?.Version ?? "0.0.0";
        var stagedVersion = SemVersion.Parse(stagedApp, SemVersionStyles.Any);
        // Handle runs the overridden ValidArguments first, which has already checked MinVersion
        // with TryParse in the same style, so this Parse does not fail on format.
        var requestedVersion = SemVersion.Parse(payload.MinVersion, SemVersionStyles.Any);
        // In maintenance, equal and higher staged versions get distinct results; outside
        // maintenance both fall through to AlreadyInstalled below. Example: staged 2.1.0 against
        // minimum 2.0.0 gives HigherVersionAlreadyInstalled in maintenance and AlreadyInstalled
        // otherwise.
        if (payload.OperationContext is OperationContext.Maintenance)
        {
            if (stagedVersion == requestedVersion)
            {
                return (false, ValidateInstallResult.AlreadyInstalled);
            }

            if (stagedVersion.CompareSortOrderTo(requestedVersion) > 0)
            {
                return (false, ValidateInstallResult.HigherVersionAlreadyInstalled);
            }
        }

        if (stagedVersion.CompareSortOrderTo(requestedVersion) >= 0)
        {
            return (false, ValidateInstallResult.AlreadyInstalled);
        }

        // When no operation blocks the app, the second item is unused and the base handler goes on
        // to the manifest lookup.
        if (OperationsManager.CanExecuteOperationFor(payload.AppName))
        {
            return (true, default);
        }

        // An operation is running, so its descriptor decides: an install or maintenance run blocks
        // outright, while a prerequisites or repair run is compared by version.
        var descriptor = OperationsManager.GetOperationDescriptorFor(payload.AppName);
        switch (descriptor.Command.Payload.Context)
        {
            case OperationContext.Install:
            case OperationContext.Maintenance:
                return (false, ValidateInstallResult.OnGoingOperation);
            case OperationContext.Prerequisites:
            case OperationContext.Repair:
                // Example: a running 3.0.0 against minimum 2.5.0 gives
                // OnGoingInstallWithHigherOrEqualVersion, and a running 2.0.0 gives
                // OnGoingInstallWithLowerVersion; both still return false.
                var runningAppVersion = SemVersion.Parse(descriptor.Command.Payload.Manifest!.FullVersionName, SemVersionStyles.Any);
                var requestAppVersion = SemVersion.Parse(payload.MinVersion, SemVersionStyles.Any);
                var acceptInstall = runningAppVersion.CompareSortOrderTo(requestAppVersion) >= 0;
                return (false, acceptInstall ? ValidateInstallResult.OnGoingInstallWithHigherOrEqualVersion : ValidateInstallResult.OnGoingInstallWithLowerVersion);
            // Any other context throws.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected override async Task<(ValidateInstallResult, Manifest?)> CanResumeStageFromFailure(ValidateRelatedAppInstallQuery payload, Manifest manifest, CancellationToken cancellationToken)
    {
        // A valid staged copy of this version returns AlreadyInstalled before the base
        // CanStageVersionQuery check runs.
        if (await MediatR.Send(new IsValidVersionStagedQuery(manifest.Name, manifest.FullVersionName), cancellationToken))
        {
            return (ValidateInstallResult.AlreadyInstalled, default);
        }
        return await base.CanResumeStageFromFailure(payload, manifest, cancellationToken);
    }

    protected override bool ExistsRemoteManifest(ValidateRelatedAppInstallQuery payload, CancellationToken cancellationToken, bool checkLatest, out Manifest? manifest)
    {
        // Because C# async methods cannot have out parameters, both sends block on Result.
        if (checkLatest)
        {
            var latestManifest = MediatR.Send(new GetManifestQuery(payload.AppName, "", payload.Channel, payload.Cache), 
                cancellationToken).Result;

            // The first lookup's manifest is used only if its version is at least MinVersion. If
            // it is lower, or the manifest is null, the lifted comparison is false or null and the
            // code falls back to the exact MinVersion lookup.
            if (latestManifest?.Version().CompareSortOrderTo(payload.MinVersion.Version()) >= 0)
            {
                manifest = latestManifest;
                return true;
            }
        }

        manifest = MediatR.Send(new GetManifestQuery(payload.AppName, payload.MinVersion, payload.Channel, payload.Cache), cancellationToken).Result;
        return manifest is not null;
    }

    protected override bool ValidArguments(ValidateRelatedAppInstallQuery payload, out (ValidateInstallResult, Manifest?) valueTuple)
    {
        // The version is parsed before the base name and channel checks, so an unparseable
        // MinVersion wins even when the app name is empty.
        if (!SemVersion.TryParse(payload.MinVersion, SemVersionStyles.Any, out var _))
        {
            valueTuple = (ValidateInstallResult.VersionInvalid, default);
            return false;
        }

        return base.ValidArguments(payload, out valueTuple);
    }
}
