/*
 * Installs the prerequisites listed in an application manifest, then records every outcome and
 * turns bad outcomes into an exception. Prerequisites whose file hash the repository reports as
 * still waiting for a reboot are left out of the install. Handle drives the flow: it installs the
 * rest, logs all results through the application repository, then runs one of two checks. Both
 * checks use GetPrerequisites, which matches installer results back to manifest files by file
 * hash. A need for admin privileges also broadcasts an event before throwing; a plain failure only
 * throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using InTouch.Domain;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Workflows.Exceptions;
using InTouch.Workflows.Services.PreRequisites.Installer;
using Velnonor.Logging;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;
using System.Collections.Generic;
using System.Linq;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.IPC.Common;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.IPC.Publisher.Abstractions;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class InstallPreRequisitesCommandHandler(
    IPreRequisitesInstaller preRequisitesInstaller,
    IApplicationRepository applicationRepository,
    ILogger logger,
    IMessagePublisherFactory factory)
    : TestableAsyncRequestHandler<InstallPreRequisites>
{
    private readonly IPreRequisitesInstaller _preRequisitesInstaller = preRequisitesInstaller;
    private readonly IApplicationRepository _applicationRepository = applicationRepository;
    private readonly ILogger _logger = logger;
    /// <summary>
    /// The publisher is obtained once, for the broadcast host, when the handler is built, and every
    /// call reuses it.
    /// </summary>
    private readonly IMessagePublisher _messagePublisher = factory.GetOrCreateMessagePublisher(Broadcast.HostName);

    protected override async Task Handle(InstallPreRequisites payload, CancellationToken cancellationToken)
    {
        // A manifest with no prerequisites ends the command at once, before the skip flag is read
        // or anything is logged.
        if (!payload.Manifest.PreRequisites.Any())
            return;

        if (payload.Payload.SkipPrerequisitesExecution)
        {
            _logger.Debug("PreRequisites installation was skipped.");

            return;
        }

        // Hashes already pending a reboot are kept out of this run. For example, with
        // prerequisites A, B and C where B is pending, only A and C go to the installer.
        var preRequisitesWaitingForReboot = _applicationRepository.GetPreRequisitesWaitingForReboot(payload.Manifest.PreRequisites?.Select(p => p.FileHash));

        var preRequisitesNotWaitingForReboot = payload
            .Manifest
            .PreRequisites
            .Where(pr => !preRequisitesWaitingForReboot.Contains(pr.FileHash))
            .ToList();

        var preRequisiteResults = await _preRequisitesInstaller.Install(preRequisitesNotWaitingForReboot, cancellationToken);

        // Pending items are still saved, tagged WaitingForReboot, so the execution log covers
        // every prerequisite in the manifest and not only those installed now.
        var preRequisiteResultsForSave = preRequisiteResults.Concat(preRequisitesWaitingForReboot
            .Select(p => (p!, PreRequisiteResult.WaitingForReboot)));

        await _applicationRepository.LogPreRequisitesExecution(payload.Manifest.Name, payload.Manifest.FullVersionName, preRequisiteResultsForSave);

        // Only results from this run are checked, so pending items can never cause a failure here.
        var (requiresAdminPrivileges, preRequisitesRequiringAdminPrivileges) = CheckAdminPrivilegesRequirements(preRequisiteResults, preRequisitesNotWaitingForReboot);

        // The admin-privileges path wins. If one item needs admin rights and another failed, only
        // the admin item is named in the exception.
        await (requiresAdminPrivileges
            ? CheckIfRequiresAdminPrivileges(payload, preRequisitesRequiringAdminPrivileges)
            : CheckForFailures(payload, preRequisiteResults, preRequisitesNotWaitingForReboot));
    }

    private Task CheckForFailures(InstallPreRequisites payload, IReadOnlyCollection<(string, PreRequisiteResult)> preRequisiteResults,
        List<ManifestPreRequisiteFile> preRequisitesNotWaitingForReboot)
    {
        var (failed, preRequisites) = CheckForFailures(preRequisiteResults, preRequisitesNotWaitingForReboot);

        if (failed)
        {
            // A missing file name shows as an empty string in both the log line and the
            // exception's list.
            _logger.Debug($"Pre requisites didn't succeed on {payload.Manifest.Name} {payload.Manifest.FullVersionName} for {string.Join(", ", preRequisites.Select(preRequisite => preRequisite.FileName ?? ""))}");
            
            throw new PreRequisitesInstallationFailedException(preRequisites.Select(preRequisite => preRequisite.FileName ?? "").ToList());
        }

        return Task.CompletedTask;
    }

    private async Task CheckIfRequiresAdminPrivileges(InstallPreRequisites payload, IReadOnlyCollection<ManifestPreRequisiteFile> preRequisites)
    {
        // The event carries a single entry built from the manifest's name, version and channel,
        // plus the payload's id and context.
        var opsEvents = new List<(AppInfo, Guid, OperationContext)>() { ( 
                new AppInfo(payload.Manifest.Name, payload.Manifest.FullVersionName, payload.Manifest.Channel),
                payload.Payload.Id,
                payload.Payload.Context
            ) };

        // The event is published before the throw, so listeners are told even though the command
        // then fails.
        await _messagePublisher.PublishAsync(new OperationNoAdminPrivileges(opsEvents));
        var debugMessage = $"Pre requisites didn't succeed on {payload.Manifest.Name} {payload.Manifest.FullVersionName} for {string.Join(", ", preRequisites.Select(preRequisite => preRequisite.FileName ?? ""))}";
        _logger.Debug(debugMessage);
        throw new PreRequisitesInstallationFailedException(preRequisites.Select(preRequisite => preRequisite.FileName ?? "").ToList());
    }
    
    /// <summary>
    /// Returns the flag together with the matching files. An empty list means nothing failed.
    /// </summary>
    private static (bool Failed, List<ManifestPreRequisiteFile> PreRequisites) CheckForFailures(IEnumerable<(string, PreRequisiteResult)> preRequisiteResults,
        IEnumerable<ManifestPreRequisiteFile> preRequisitesNotWaitingForReboot)
    {
        var failedPreRequisites = GetPrerequisites(preRequisiteResults, preRequisitesNotWaitingForReboot, PreRequisiteResult.Failed);

        return (failedPreRequisites.Any(), failedPreRequisites.ToList());
    }

    private static (bool requiresAdminPrivileges, IReadOnlyCollection<ManifestPreRequisiteFile> preRequisitesRequiringAdminPrivileges) CheckAdminPrivilegesRequirements(
        IEnumerable<(string, PreRequisiteResult)> preRequisiteResults,
        IEnumerable<ManifestPreRequisiteFile> preRequisitesNotWaitingForReboot)
    {
        var failedPreRequisites = GetPrerequisites(preRequisiteResults, preRequisitesNotWaitingForReboot, PreRequisiteResult.RequiresAdminPrivileges);

        return (failedPreRequisites.Any(), failedPreRequisites.ToList());
    }
    
    /// <summary>
    /// This is an inner join on hash. A result whose hash matches no manifest file is dropped, and
    /// a hash shared by two files yields both files for that result.
    /// </summary>
    private static ICollection<ManifestPreRequisiteFile> GetPrerequisites(IEnumerable<(string, PreRequisiteResult)> preRequisiteResults,
        IEnumerable<ManifestPreRequisiteFile> preRequisites,
        PreRequisiteResult resultFilter)
    {
        var failedPreRequisites = preRequisiteResults
            .Join(preRequisites,
                preRequisiteResult => preRequisiteResult.Item1,
                preRequisite => preRequisite.FileHash,
                (preRequisiteResult, preRequisite) => new { preRequisiteResult, preRequisite })
            .Where(a => a.preRequisiteResult.Item2 == resultFilter)
            .Select(a => a.preRequisite)
            .ToList();
        
        return failedPreRequisites;
    }
}
