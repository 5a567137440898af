/*
 * Builds the four machine kinds. Installation and staging machines take a payload, start at
 * Undefined and report step progress unless the caller says otherwise. The update machine takes a
 * cancellation token source, and the healing machine takes nothing.
 */
using InTouch.Domain;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.Services.Healing;
using InTouch.Workflows.Services.Update;

namespace InTouch.Workflows.StateMachine
{
    public interface IStateMachineFactory
    {
        IStateMachineFor<InstallationStatus> CreateInstallationMachine(WorkflowPayload payload, InstallationStatus startingStatus = InstallationStatus.Undefined, bool reportStepProgress = true);

        IStateMachineFor<StageStatus> CreateStagingMachine(WorkflowPayload payload, StageStatus startingStatus = StageStatus.Undefined, bool reportStepProgress = true);

        IStateMachineFor<UpdateStatus> CreateUpdateMachine(CancellationTokenSource cancellationTokenSource);

        IStateMachineFor<HealingStatus> CreateHealingMachine();
    }
}
