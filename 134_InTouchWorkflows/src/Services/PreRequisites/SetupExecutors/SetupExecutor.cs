/*
 * Base for executors that launch an installer as a local process. Subclasses supply the command
 * and the argument string, and the installer path is the repository location derived from the file
 * hash. The process exit code is mapped to a prerequisite result by the shared base logic. The
 * registry check runs first, so an installer the check reports as present is skipped and reported
 * as Installed.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Domain;
using InTouch.Conventions;
using InTouch.Logging;
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.FilesManagement.Services.Registry;

namespace InTouch.Workflows.Services.PreRequisites.SetupExecutors;

internal abstract class SetupExecutor : SetupExecutorBase
{
    private readonly ISetupProcessRunner _setupProcessRunner;

    protected SetupExecutor(ILogger logger, ISetupProcessRunner setupProcessRunner, IRegistryManager registryManager) : base(registryManager, logger)
    {
        _setupProcessRunner = setupProcessRunner;
    }

    public override Task<PreRequisiteResult> Execute(ManifestPreRequisiteFile prerequisite)
    {
        // These three calls sit outside the try block, so an exception from a subclass's
        // CommandFor or ArgsFor propagates to the caller instead of becoming Failed.
        var installerLocation = InTouchEnvironment.LegacyFilePathAtRepository(prerequisite.FileHash);
        var command = CommandFor(installerLocation);
        var args = ArgsFor(prerequisite, CultureInfo.CurrentUICulture, installerLocation);

        try
        {
            if (!CanBeExecuted(prerequisite))
            {
                Logger.LogService($"{prerequisite.FileName} already installed", GetType().Name);
                return Task.FromResult(PreRequisiteResult.Installed);
            }

            Logger.LogService($"Installing {prerequisite.FileName}", GetType().Name);

            // Run blocks until the process exits, so the returned task is already completed.
            var exitCode = _setupProcessRunner.Run(command, args);
            return Task.FromResult(GetPreRequisiteResultFromTaskExecutionResult(exitCode, prerequisite));
        }
        catch (Exception e)
        {
            Logger.LogServiceError($"Unexpected error while executing {prerequisite.FileName} with {prerequisite.Args}",
                GetType().Name, e);
            return Task.FromResult(PreRequisiteResult.Failed);
        }
    }

    protected abstract string ArgsFor(ManifestPreRequisiteFile definition, CultureInfo culture, string installerLocation);

    protected abstract string CommandFor(string installerLocation);
}
