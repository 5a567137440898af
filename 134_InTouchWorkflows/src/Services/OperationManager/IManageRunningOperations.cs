/*
 * Contract for tracking workflow operations per app. It answers whether an app can run an
 * operation and which operations depend on an app, and it starts, cancels or describes operations.
 * Being a singleton, it gives all callers one shared view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using InTouch.Workflows.MediatR.Commands;

namespace InTouch.Workflows.Services.OperationManager
{
    public interface IManageRunningOperations
    {
        bool CanExecuteOperationFor(string app);

        bool AnyOperationRunningFor(string app);

        bool AnyOperationRunning();

        bool ExistsAnyOperationThatDependsOn(string app);

        IList<string> GetOperationsThatDependsOn(string app);

        Task<OperationDescriptor> RunOperation(AppWorkflowCommand command);

        OperationDescriptor CancelOperation(string operationId);
        
        OperationDescriptor GetOperationDescriptorFor(string app);
    }
}
