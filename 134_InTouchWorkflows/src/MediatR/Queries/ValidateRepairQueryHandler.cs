/*
 * Decides whether a repair may start. It checks, in order, the arguments, a running heal, a
 * running operation on the app, and whether a matching installed version exists. The first check
 * that fails gives the result; a request that passes them all gets CanProceedWithReapir.
 */
using System.Linq;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Sqlite.Repositories.Staging;
using InTouch.Workflows.Services.OperationManager;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateRepairQueryHandler : IQueryHandler<ValidateRepairQuery, ValidateRepairResult>
{
    private readonly IManageRunningOperations _operationsManager;
    private readonly IApplicationRepository _applicationRepository;
    private readonly IStageRepository _stageRepository;
    private readonly IHealingManager _healingManager;

    public ValidateRepairQueryHandler(IManageRunningOperations operationsManager, IApplicationRepository applicationRepository, IStageRepository stageRepository, IHealingManager healingManager)
    {
        _operationsManager = operationsManager;
        _applicationRepository = applicationRepository;
        _stageRepository = stageRepository;
        _healingManager = healingManager;
    }
    
    public Task<ValidateRepairResult> Handle(ValidateRepairQuery request, CancellationToken cancellationToken)
    {
        if (!ValidArguments(request, out var argResult))
        {
            return Task.FromResult(argResult);
        }

        // A running heal blocks repair of any app, and it is checked before the per-app operation
        // check.
        if (_healingManager.IsHealRunning)
        {
            return Task.FromResult(ValidateRepairResult.HealingIsRunning);
        }

        if (!_operationsManager.CanExecuteOperationFor(request.App))
        {
            return Task.FromResult(ValidateRepairResult.OnGoingOperation);
        }

        var manifests = _applicationRepository.GetManifestWithOutFilesAndChannelForInstalledVersions(request.App, request.Version).ToList();
        if (!manifests.Any())
        {
            // With no version given, an empty list means nothing is installed; with a version
            // given, it means that version cannot be repaired.
            return Task.FromResult(string.IsNullOrEmpty(request.Version)
                ? ValidateRepairResult.NoVersionInstalled
                : ValidateRepairResult.NoVersionToRepair);
        }

        _stageRepository
            .GetStagedApplications(request.App)
            .Any(sv => 
                sv.App.Equals(request.App, StringComparison.InvariantCultureIgnoreCase) &&
                (string.IsNullOrEmpty(request.Version) || sv.Version == request.Version) &&
                (string.IsNullOrEmpty(request.Channel) || sv.Channel.Equals(request.Channel, StringComparison.InvariantCultureIgnoreCase)));

        return Task.FromResult(ValidateRepairResult.CanProceedWithReapir);
    }

    private static bool ValidArguments(ValidateRepairQuery payload, out ValidateRepairResult invalidArgReason)
    {
        if (string.IsNullOrEmpty(payload.App))
        {
            invalidArgReason = ValidateRepairResult.AppNameInvalid;
            return false;
        }

        // A channel is accepted only together with a version. Example: channel set without a
        // version is rejected, while a version without a channel passes.
        if (!string.IsNullOrEmpty(payload.Channel) && string.IsNullOrEmpty(payload.Version))
        {
            invalidArgReason = ValidateRepairResult.VersionIsMandatoryWhenChannelIsSet;
            return false;
        }

        // Callers ignore this value on success; it is set only because C# requires every out
        // parameter to be assigned.
        invalidArgReason = ValidateRepairResult.CanProceedWithReapir;
        return true;
    }
}
