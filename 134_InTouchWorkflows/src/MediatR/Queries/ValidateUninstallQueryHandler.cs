/*
 * Decides whether an app may be uninstalled and, when other apps block it, which ones. It checks
 * the name, asks the application repository for the app's uninstall status and dependents, and
 * then refuses while an operation on the app is running or while running operations depend on it.
 * The list is null for every result except ExistsAppsThatDependOnIt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InTouch.Conventions;
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.MediatR.Queries;
using InTouch.Sqlite.Repositories.Applications;
using InTouch.Workflows.Services.OperationManager;

namespace InTouch.Workflows.MediatR.Queries;

public class ValidateUninstallQueryHandler : IQueryHandler<ValidateUninstallQuery, (ValidateUninstallResult, IList<string>)>
{
    private readonly IApplicationRepository _applicationRepository;
    private readonly IManageRunningOperations _operationsManager;

    public ValidateUninstallQueryHandler(IApplicationRepository applicationRepository, IManageRunningOperations operationsManager)
    {
        _applicationRepository = applicationRepository;
        _operationsManager = operationsManager;
    }

    public Task<(ValidateUninstallResult, IList<string>)> Handle(ValidateUninstallQuery request, CancellationToken cancellationToken)
    {
        if (!ValidArguments(request, out var argResult))
        {
            return Task.FromResult((argResult, (IList<string>?)null));
        }

        var (uninstallStatus, dependencies) = _applicationRepository.CanUninstallApp(request.Name);
        // Not-found and no-version statuses stop here, WithDependenciesAndForce returns the
        // repository's dependency list, and both can-uninstall statuses go on to the
        // running-operation checks.
        switch (uninstallStatus)
        {
            case UninstallStatus.ApplicationNotFound:
                return Task.FromResult((ValidateUninstallResult.AppNotFound, (IList<string>)null));
            case UninstallStatus.NoVersionInstalled:
            // A version that is not staged is also reported as NoVersionInstalled.
            case UninstallStatus.NoVersionStaged:
                return Task.FromResult((ValidateUninstallResult.NoVersionInstalled, (IList<string>?)null));
            case UninstallStatus.WithDependenciesAndForce:
                return Task.FromResult((ValidateUninstallResult.ExistsAppsThatDependOnIt, dependencies));
            case UninstallStatus.CanUninstall:
            case UninstallStatus.CanUninstallWithForce:
                break;
            default:
                // Any unlisted status throws.
                throw new ArgumentOutOfRangeException("uninstallResult", "The uninstall status value is unknown or invalid");
        }

        if (!_operationsManager.CanExecuteOperationFor(request.Name))
        {
            return Task.FromResult((ValidateUninstallResult.OnGoingOperation, (IList<string>?)null));
        }

        // This is a second source of dependents: running operations that depend on the app, which
        // also yield ExistsAppsThatDependOnIt, this time with the names from the operations
        // manager.
        var dependantApps = _operationsManager.GetOperationsThatDependsOn(request.Name);
        if (dependantApps.Any())
        {
            return Task.FromResult((ValidateUninstallResult.ExistsAppsThatDependOnIt, dependantApps));
        }

        return Task.FromResult((ValidateUninstallResult.CanProceedWithUninstallation, (IList<string>?)null));
    }

    private static bool ValidArguments(ValidateUninstallQuery payload, out ValidateUninstallResult invalidArgReason)
    {
        if (string.IsNullOrEmpty(payload.Name))
        {
            invalidArgReason = ValidateUninstallResult.AppNameInvalid;
            return false;
        }

        // Callers ignore this value on success; it is set only because C# requires every out
        // parameter to be assigned.
        invalidArgReason = ValidateUninstallResult.CanProceedWithUninstallation;
        return true;
    }
}
