/*
 * Defines the update workflow as four states keyed by UpdateStatus, with a loop in it. From
 * ReadyForUpdate a NoOp progression leads to CheckForUpdates. UpdateApplications then leads to
 * ApplicationsUpdated, and WaitTillNextUpdate leads back to CheckForUpdates, so the first targets
 * cycle between those two statuses. The second pair of both looping states names
 * AutoUpdateStopped, the final and stop state, whose transitions target only itself. StateMap is
 * the shared lookup from a status to its state.
 */
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Events;
using InTouch.Workflows.Services.Update;

namespace InTouch.Workflows.StateMachine.Generated;

public class UpdatingStates
{
    /// <summary>
    /// The same build-once, shared-instance rule holds here: a duplicate key throws during type
    /// initialization. All four statuses named by the transitions below are keys.
    /// </summary>
    public static IReadOnlyDictionary<UpdateStatus, IState<UpdateStatus>> StateMap { get; } = new Dictionary<UpdateStatus, IState<UpdateStatus>>
    {
        { UpdateStatus.ReadyForUpdate, new ReadyForUpdateState() },
        { UpdateStatus.CheckForUpdates, new CheckForUpdatesState() },
        { UpdateStatus.ApplicationsUpdated, new ApplicationsUpdatedState() },
        { UpdateStatus.AutoUpdateStopped, new AutoUpdateStoppedState() }
    }.AsReadOnly();

    /// <summary>
    /// Named by CheckForUpdatesState's progression.
    /// </summary>
    public class UpdateApplications : WorkflowTransitionCommand
    {
        public UpdateApplications(WorkflowPayload payload)
            : base(payload)
        { }
    }

    /// <summary>
    /// Named by ApplicationsUpdatedState's progression, the step that closes the loop back to
    /// CheckForUpdates.
    /// </summary>
    public class WaitTillNextUpdate : WorkflowTransitionCommand
    {
        public WaitTillNextUpdate(WorkflowPayload payload)
            : base(payload)
        { }
    }

    //events
    
    
    public class CheckForUpdatesEvent : ManifestBaseEvent
    {
        /// <summary>
        /// Paired with CheckForUpdates in the progressions of both ReadyForUpdateState and
        /// ApplicationsUpdatedState.
        /// </summary>
        public CheckForUpdatesEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class ApplicationsUpdatedEvent : ManifestBaseEvent
    {
        public ApplicationsUpdatedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class AutoUpdateStoppedEvent : ManifestBaseEvent
    {
        /// <summary>
        /// Paired with AutoUpdateStopped as the second pair of both looping states and in every
        /// transition of AutoUpdateStoppedState.
        /// </summary>
        public AutoUpdateStoppedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class ReadyForUpdateEvent : ManifestBaseEvent
    {
        public ReadyForUpdateEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }


    /// <summary>
    /// Initial and stop state, and no command runs to leave it.
    /// </summary>
    public class ReadyForUpdateState : StateDefinition<UpdateStatus>, IsInitialState, IsStopState
    {
        public override UpdateStatus State { get; }
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(3, 1, OperationStepsEnum.None, 3, OperationStepsEnum.None);

        /// <summary>
        /// The first pair moves on to CheckForUpdates, while the second pair stays on
        /// ReadyForUpdate.
        /// </summary>
        protected override Transition<UpdateStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(NoOp),
            UpdateStatus.CheckForUpdates,
            typeof(CheckForUpdatesEvent),
            UpdateStatus.ReadyForUpdate,
            typeof(ReadyForUpdateEvent),
            false
        );

        protected override Transition<UpdateStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            UpdateStatus.ReadyForUpdate,
            typeof(ReadyForUpdateEvent),
            UpdateStatus.ReadyForUpdate,
            typeof(ReadyForUpdateEvent),
            false
        );
    }

    public class CheckForUpdatesState : StateDefinition<UpdateStatus>
    {
        public override UpdateStatus State { get; } = UpdateStatus.CheckForUpdates;
        /// <summary>
        /// The fourth argument is 1 here and in ApplicationsUpdatedState, against 3 in
        /// ReadyForUpdateState and 0 in AutoUpdateStoppedState.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(3, 2, OperationStepsEnum.UpdateProduct, 1, OperationStepsEnum.None);

        protected override Transition<UpdateStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(UpdateApplications),
            UpdateStatus.ApplicationsUpdated,
            typeof(ApplicationsUpdatedEvent),
            UpdateStatus.AutoUpdateStopped,
            typeof(AutoUpdateStoppedEvent),
            false
        );

        /// <summary>
        /// Compensation targets ApplicationsUpdated, not ReadyForUpdate, so backing out of a check
        /// lands on the updated state.
        /// </summary>
        protected override Transition<UpdateStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            UpdateStatus.ApplicationsUpdated,
            typeof(ApplicationsUpdatedEvent),
            UpdateStatus.ApplicationsUpdated,
            typeof(ApplicationsUpdatedEvent),
            false
        );
    }

    public class ApplicationsUpdatedState : StateDefinition<UpdateStatus>
    {
        public override UpdateStatus State { get; } = UpdateStatus.ApplicationsUpdated;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(3, 3, OperationStepsEnum.ApplicationInstall, 1, OperationStepsEnum.None);

        /// <summary>
        /// WaitTillNextUpdate returns to CheckForUpdates, so each pass through this state leads to
        /// another check. The other named target is AutoUpdateStopped, in the second pair.
        /// </summary>
        protected override Transition<UpdateStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(WaitTillNextUpdate),
            UpdateStatus.CheckForUpdates,
            typeof(CheckForUpdatesEvent),
            UpdateStatus.AutoUpdateStopped,
            typeof(AutoUpdateStoppedEvent),
            false
        );

        /// <summary>
        /// Compensation keeps the status on ApplicationsUpdated.
        /// </summary>
        protected override Transition<UpdateStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            UpdateStatus.ApplicationsUpdated,
            typeof(ApplicationsUpdatedEvent),
            UpdateStatus.ApplicationsUpdated,
            typeof(ApplicationsUpdatedEvent),
            false
        );
    }

    public class AutoUpdateStoppedState : StateDefinition<UpdateStatus>, IsFinalState, IsStopState
    {
        public override UpdateStatus State { get; } = UpdateStatus.AutoUpdateStopped;
        /// <summary>
        /// Every number except the first is 0, unlike the 1-to-3 step values of the other states.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(3, 0, OperationStepsEnum.None, 0, OperationStepsEnum.None);

        /// <summary>
        /// Both directions target AutoUpdateStopped itself, so no transition defined in this file
        /// leads out of it.
        /// </summary>
        protected override Transition<UpdateStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(NoOp),
            UpdateStatus.AutoUpdateStopped,
            typeof(AutoUpdateStoppedEvent),
            UpdateStatus.AutoUpdateStopped,
            typeof(AutoUpdateStoppedEvent),
            false
        );

        protected override Transition<UpdateStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            UpdateStatus.AutoUpdateStopped,
            typeof(AutoUpdateStoppedEvent),
            UpdateStatus.AutoUpdateStopped,
            typeof(AutoUpdateStoppedEvent),
            false
        );
    }
}
