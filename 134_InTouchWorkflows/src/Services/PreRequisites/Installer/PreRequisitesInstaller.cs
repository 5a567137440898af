/*
 * Installs manifest prerequisites one after another and reports, for each attempted file, its hash
 * paired with the result. Each file's setup type is derived from its manifest type, and the single
 * injected executor with that type is looked up. That executor runs while a one-slot semaphore is
 * held, so runs from concurrent Install calls on the same instance do not overlap. Exceptions
 * during lookup or execution are logged and turned into Failed results rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Domain;
using InTouch.Workflows.Services.PreRequisites.SetupExecutors;
using InTouch.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites;

namespace InTouch.Workflows.Services.PreRequisites.Installer;

internal class PreRequisitesInstaller : IPreRequisitesInstaller
{
    private readonly IEnumerable<ISetupExecutor> _setupExecutors;
    private readonly ILogger _logger;
    private readonly Semaphore _preRequisitesSemaphore;

    public PreRequisitesInstaller(
        IEnumerable<ISetupExecutor> setupExecutors,
        ILogger logger)
    {
        _setupExecutors = setupExecutors;
        _logger = logger;
        _preRequisitesSemaphore = new Semaphore(1, 1);
    }

    /// <summary>
    /// The returned list holds results in input order, up to and including the first failure; an
    /// empty input gives an empty list.
    /// </summary>
    public async Task<IReadOnlyCollection<(string, PreRequisiteResult)>> Install(
        IEnumerable<ManifestPreRequisiteFile> preRequisites, CancellationToken cancellationToken)
    {
        var installationResults = new List<(string, PreRequisiteResult)>();

        foreach (var preRequisite in preRequisites)
        {
            var result = await TryInstall(preRequisite);

            installationResults.Add(result);

            // The failing entry is added before stopping, so the caller sees which file failed,
            // and later files are not attempted.
            if (result.Item2.IsFailure())
            {
                break;
            }

            // Cancellation is checked only after a file finished without failure, never before the
            // first one; when it fires, the OperationCanceledException escapes and the collected
            // results are not returned.
            cancellationToken.ThrowIfCancellationRequested();
        }

        return installationResults;
    }

    private async Task<(string, PreRequisiteResult)> TryInstall(ManifestPreRequisiteFile preRequisite)
    {
        // This outer catch covers the executor lookup, which runs outside ExecutePreRequisite's
        // own try block.
        try
        {
            return await InstallPreRequisite(preRequisite);
        }
        catch (Exception e)
        {
            _logger.LogServiceError($"Unexpected error while executing {preRequisite.FileName}",
                nameof(PreRequisitesInstaller), e);
            return (preRequisite.FileHash, PreRequisiteResult.Failed);
        }
    }

    private async Task<(string, PreRequisiteResult)> InstallPreRequisite(ManifestPreRequisiteFile preRequisite)
    {
        var setupExecutor = RetrieveSetupExecutor(preRequisite);

        var preRequisiteHash = preRequisite.FileHash;
        var prereqResult = await ExecutePreRequisite(setupExecutor, preRequisite);

        return (preRequisiteHash, prereqResult);
    }

    private ISetupExecutor RetrieveSetupExecutor(ManifestPreRequisiteFile preRequisite)
    {
        var installerType = InferInstallerType(preRequisite);
        // Single throws when no executor or more than one has the inferred type, for example for
        // NotSupported when no executor declares it; TryInstall turns that into Failed.
        return _setupExecutors
            .Where(executor => executor.Type == installerType)
            .Single();
    }

    /// <summary>
    /// Used only to decide whether to log a warning; it never blocks the installation.
    /// </summary>
    private bool HasAdminPermissionsOrIsSystem()
    {
        var identity = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(identity);
        var administratorRole = WindowsBuiltInRole.Administrator;

        var isAdmin = principal.IsInRole(administratorRole);

        _logger.LogService($"InTouch Service running as Local System: [{identity.IsSystem}]", nameof(PreRequisitesInstaller));
        _logger.LogService($"InTouch Service running as Administrator: [{isAdmin}]", nameof(PreRequisitesInstaller));

        return identity.IsSystem || isAdmin;
    }

    private SetupType InferInstallerType(ManifestPreRequisiteFile preRequisite)
    {
        _logger.LogService($"Prerequisite needs elevated privileges: [{preRequisite.RequiresElevatedPrivileges}]", nameof(PreRequisitesInstaller));

        if (preRequisite.RequiresElevatedPrivileges && !HasAdminPermissionsOrIsSystem())
        {
            _logger.LogServiceWarn($"Prerequisite [{preRequisite.FileName}] requires elevated privileges and might fail since InTouch Service is not running with elevated privileges", nameof(PreRequisitesInstaller));
        }

        // Only Exe and Msi map to a concrete setup type; every other manifest type becomes
        // NotSupported.
        return preRequisite.Type switch
        {
            PreRequisiteType.Exe => SetupType.Exe,
            PreRequisiteType.Msi => SetupType.Msi,
            _ => SetupType.NotSupported,
        };
    }

    private async Task<PreRequisiteResult> ExecutePreRequisite(ISetupExecutor setupExecutor, ManifestPreRequisiteFile preRequisite)
    {
        try
        {
            // WaitOne blocks the calling thread until the single slot is free; Release in the
            // finally returns it even when the executor throws.
            _preRequisitesSemaphore.WaitOne();
            return await setupExecutor.Execute(preRequisite);
        }
        catch (Exception e)
        {
            _logger.LogServiceError($"Unexpected error while executing {preRequisite.Description}",
                nameof(PreRequisitesInstaller),
                e);
            return PreRequisiteResult.Failed;
        }
        finally
        {
            _preRequisitesSemaphore.Release();
        }
    }
}
