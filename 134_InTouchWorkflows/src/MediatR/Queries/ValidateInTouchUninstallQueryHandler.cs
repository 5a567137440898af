/*
 * Decides whether InTouch itself can be uninstalled. It is blocked while any other application has
 * an installed version, then while an operation for InTouch's short name is running; otherwise it
 * may proceed.
 */
using System.Linq;
using InTouch.Conventions;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Workflows.Services.OperationManager;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateInTouchUninstallQueryHandler : IQueryHandler<ValidateInTouchUninstallQuery, ValidateInTouchUninstallResult>
{
    private readonly IManageRunningOperations _operationsManager;
    private readonly IApplicationRepository _applicationRepository;

    public ValidateInTouchUninstallQueryHandler(IApplicationRepository applicationRepository, IManageRunningOperations operationsManager)
    {
        _operationsManager = operationsManager;
        _applicationRepository = applicationRepository;
    }

    public Task<ValidateInTouchUninstallResult> Handle(ValidateInTouchUninstallQuery request, CancellationToken cancellationToken)
    {
        // Installed apps are checked first, so that result wins over OnGoingOperation.
        if (IsAnyAppStillInstalled())
        {
            return Task.FromResult(ValidateInTouchUninstallResult.ExistsAppsInstalled);
        }
        // A false answer from CanExecuteOperationFor for the InTouch short name is read as an
        // operation in progress.
        var operationInProgress = !_operationsManager.CanExecuteOperationFor(InTouchService.ShortName);
        return Task.FromResult(operationInProgress ? ValidateInTouchUninstallResult.OnGoingOperation : ValidateInTouchUninstallResult.CanUninstall);
    }

    private bool IsAnyAppStillInstalled()
    {
        var installed = _applicationRepository.GetInstalledVersions();
        // InTouch's own entry is left out, so a machine where only InTouch has an installed
        // version counts as having no apps installed.
        var apps = installed.Where(aiv => !aiv.Key.Equals(InTouchService.ShortName)).Select(aiv => aiv.Key).ToList();
        return apps.Any();
    }
}
