/*
 * Defines the healing workflow as eight states, each pairing a HealingStatus with a forward
 * (progression) transition and a backward (compensation) transition. Each transition names a
 * command type to run, then two status-and-event pairs, then a flag that is false in every
 * transition here. The first pairs chain ReadyForHealing, AutoUpdatesStopped,
 * RunningOperationsHealed, RepositoryHealed, PendingRestartsResumed, OrphanFilesPurged,
 * InvalidFilesPurged and HealCompleted, which then points at itself. Every compensation runs NoOp
 * and targets ReadyForHealing, so backing out from any step leads to the start. StateMap is the
 * shared lookup from a status to its state object.
 */
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Events;
using InTouch.Workflows.Services.Healing;

namespace InTouch.Workflows.StateMachine.Generated;

/// <summary>
/// Only groups the nested command, event and state types with the static map, and has no instance
/// members of its own.
/// </summary>
public class HealingStates
{
    /// <summary>
    /// Built once when the type is first used, so every lookup of a status returns the same state
    /// instance, and any data stored on a state object is seen by every caller. The collection
    /// initializer calls Add, so listing a status twice throws during type initialization, and a
    /// status left out simply has no entry. All eight statuses that the transitions below target
    /// are keys here.
    /// </summary>
    public static IReadOnlyDictionary<HealingStatus, IState<HealingStatus>> StateMap { get; } = new Dictionary<HealingStatus, IState<HealingStatus>>
    {
        { HealingStatus.ReadyForHealing, new ReadyForHealingState() },
        { HealingStatus.AutoUpdatesStopped, new AutoUpdatesStoppedState() },
        { HealingStatus.RunningOperationsHealed, new RunningOperationsHealedState() },
        { HealingStatus.RepositoryHealed, new RepositoryHealedState() },
        { HealingStatus.PendingRestartsResumed, new PendingRestartsResumedState() },
        { HealingStatus.OrphanFilesPurged, new OrphanFilesPurgedState() },
        { HealingStatus.InvalidFilesPurged, new InvalidFilesPurgedState() },
        { HealingStatus.HealCompleted, new HealCompletedState() }
    }.AsReadOnly();
    
    /// <summary>
    /// Each command type only hands its payload to the base class. What matters is the type itself,
    /// since the states name it with typeof as the work for a progression, so renaming or removing
    /// one breaks the matching transition. This one is named by ReadyForHealingState.
    /// </summary>
    public class StopAutoUpdates : WorkflowTransitionCommand
    {
        public StopAutoUpdates(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Named by AutoUpdatesStoppedState's progression.
    /// </summary>
    public class HealRunningOperations : WorkflowTransitionCommand
    {
        public HealRunningOperations(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Named by RunningOperationsHealedState's progression.
    /// </summary>
    public class HealRepository : WorkflowTransitionCommand
    {
        public HealRepository(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Named by RepositoryHealedState's progression.
    /// </summary>
    public class ResumePendingRestarts : WorkflowTransitionCommand
    {
        public ResumePendingRestarts(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Named by PendingRestartsResumedState's progression.
    /// </summary>
    public class PurgeOrphanFiles : WorkflowTransitionCommand
    {
        public PurgeOrphanFiles(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Named by OrphanFilesPurgedState's progression, the last step in the chain that runs a real
    /// command rather than NoOp.
    /// </summary>
    public class PurgeInvalidFiles : WorkflowTransitionCommand
    {
        public PurgeInvalidFiles(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    //events
    
    public class AutoUpdatesStoppedEvent : ManifestBaseEvent
    {
        /// <summary>
        /// Events likewise only pass the payload on. Each is named with typeof beside a target
        /// status in the transitions, so its type must stay in step with the status it is paired
        /// with.
        /// </summary>
        public AutoUpdatesStoppedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class RunningOperationsHealedEvent : ManifestBaseEvent
    {
        public RunningOperationsHealedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class RepositoryHealedEvent : ManifestBaseEvent
    {
        public RepositoryHealedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class PendingRestartsResumedEvent : ManifestBaseEvent
    {
        public PendingRestartsResumedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class OrphanFilesPurgedEvent : ManifestBaseEvent
    {
        public OrphanFilesPurgedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    public class InvalidFilesPurgedEvent : ManifestBaseEvent
    {
        public InvalidFilesPurgedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Paired with HealCompleted both in InvalidFilesPurgedState's progression and in
    /// HealCompletedState's own self-targeting progression.
    /// </summary>
    public class HealCompletedEvent : ManifestBaseEvent
    {
        public HealCompletedEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Paired with ReadyForHealing in every compensation of this file, and in no progression.
    /// </summary>
    public class ReadyForHealingEvent : ManifestBaseEvent
    {
        public ReadyForHealingEvent(WorkflowPayload payload)
            : base(payload)
        { }
    }
    
    /// <summary>
    /// Marked both as the initial state and as a stop state. Its progression opens the chain with
    /// StopAutoUpdates.
    /// </summary>
    public class ReadyForHealingState : StateDefinition<HealingStatus>, IsInitialState, IsStopState
    {
        public override HealingStatus State { get; }
        /// <summary>
        /// The second argument counts the step, running 1 to 7 through the states in map order.
        /// InvalidFilesPurgedState and HealCompletedState both use 7 with None, so reaching
        /// completion does not advance the count.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 1, OperationStepsEnum.HealingStep1, 7, OperationStepsEnum.None);

        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(StopAutoUpdates),
            HealingStatus.AutoUpdatesStopped,
            typeof(AutoUpdatesStoppedEvent),
            HealingStatus.PendingRestartsResumed,
            typeof(PendingRestartsResumedEvent),
            false
        );

        /// <summary>
        /// Its compensation targets this same status, so backing out from the initial state leaves
        /// the status unchanged.
        /// </summary>
        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
    
    /// <summary>
    /// Second state in the chain.
    /// </summary>
    public class AutoUpdatesStoppedState : StateDefinition<HealingStatus>
    {
        public override HealingStatus State { get; } = HealingStatus.AutoUpdatesStopped;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 2, OperationStepsEnum.HealingStep2, 7, OperationStepsEnum.None);

        /// <summary>
        /// Both pairs name RunningOperationsHealed, so this progression has a single target
        /// whichever pair is used.
        /// </summary>
        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(HealRunningOperations),
            HealingStatus.RunningOperationsHealed,
            typeof(RunningOperationsHealedEvent),
            HealingStatus.RunningOperationsHealed,
            typeof(RunningOperationsHealedEvent),
            false
        );

        /// <summary>
        /// As in every healing state, compensation goes straight to ReadyForHealing rather than to
        /// the previous step. Backing out from the middle of the chain therefore restarts it from
        /// the beginning.
        /// </summary>
        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
    
    public class RunningOperationsHealedState : StateDefinition<HealingStatus>
    {
        public override HealingStatus State { get; } = HealingStatus.RunningOperationsHealed;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 3, OperationStepsEnum.HealingStep3, 7, OperationStepsEnum.None);

        /// <summary>
        /// HealRepository moves to RepositoryHealed, and both pairs agree.
        /// </summary>
        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(HealRepository),
            HealingStatus.RepositoryHealed,
            typeof(RepositoryHealedEvent),
            HealingStatus.RepositoryHealed,
            typeof(RepositoryHealedEvent),
            false
        );

        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
    
    public class RepositoryHealedState : StateDefinition<HealingStatus>
    {
        public override HealingStatus State { get; } = HealingStatus.RepositoryHealed;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 4, OperationStepsEnum.HealingStep4, 7, OperationStepsEnum.None);

        /// <summary>
        /// ResumePendingRestarts moves to PendingRestartsResumed, and both pairs agree.
        /// </summary>
        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(ResumePendingRestarts),
            HealingStatus.PendingRestartsResumed,
            typeof(PendingRestartsResumedEvent),
            HealingStatus.PendingRestartsResumed,
            typeof(PendingRestartsResumedEvent),
            false
        );

        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
    
    public class PendingRestartsResumedState : StateDefinition<HealingStatus>
    {
        public override HealingStatus State { get; } = HealingStatus.PendingRestartsResumed;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 5, OperationStepsEnum.HealingStep5, 7, OperationStepsEnum.None);

        /// <summary>
        /// PurgeOrphanFiles moves to OrphanFilesPurged, and both pairs agree.
        /// </summary>
        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(PurgeOrphanFiles),
            HealingStatus.OrphanFilesPurged,
            typeof(OrphanFilesPurgedEvent),
            HealingStatus.OrphanFilesPurged,
            typeof(OrphanFilesPurgedEvent),
            false
        );

        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
    
    public class OrphanFilesPurgedState : StateDefinition<HealingStatus>
    {
        public override HealingStatus State { get; } = HealingStatus.OrphanFilesPurged;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 6, OperationStepsEnum.HealingStep6, 7, OperationStepsEnum.None);

        /// <summary>
        /// PurgeInvalidFiles moves to InvalidFilesPurged, and both pairs agree.
        /// </summary>
        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(PurgeInvalidFiles),
            HealingStatus.InvalidFilesPurged,
            typeof(InvalidFilesPurgedEvent),
            HealingStatus.InvalidFilesPurged,
            typeof(InvalidFilesPurgedEvent),
            false
        );

        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
    
    /// <summary>
    /// Last working state; no healing step enum remains from here on.
    /// </summary>
    public class InvalidFilesPurgedState : StateDefinition<HealingStatus>
    {
        public override HealingStatus State { get; } = HealingStatus.InvalidFilesPurged;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 7, OperationStepsEnum.None, 7, OperationStepsEnum.None);

        /// <summary>
        /// Reaching HealCompleted needs no command: NoOp runs and only the HealCompletedEvent type
        /// is paired with the target.
        /// </summary>
        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(NoOp),
            HealingStatus.HealCompleted,
            typeof(HealCompletedEvent),
            HealingStatus.HealCompleted,
            typeof(HealCompletedEvent),
            false
        );

        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
    
    /// <summary>
    /// Marked as both final and stop state, the counterpart of ReadyForHealingState.
    /// </summary>
    public class HealCompletedState : StateDefinition<HealingStatus>, IsFinalState, IsStopState
    {
        public override HealingStatus State { get; } = HealingStatus.HealCompleted;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(7, 7, OperationStepsEnum.None, 7, OperationStepsEnum.None);

        /// <summary>
        /// The progression targets HealCompleted itself with NoOp, so progressing from the end
        /// keeps the status where it is.
        /// </summary>
        protected override Transition<HealingStatus> Progression { get; } = new(
            TransitionDirection.Progression,
            typeof(NoOp),
            HealingStatus.HealCompleted,
            typeof(HealCompletedEvent),
            HealingStatus.HealCompleted,
            typeof(HealCompletedEvent),
            false
        );

        /// <summary>
        /// The only transition defined here that leads out of HealCompleted is this compensation
        /// back to ReadyForHealing.
        /// </summary>
        protected override Transition<HealingStatus> Compensation { get; } = new(
            TransitionDirection.Compensation,
            typeof(NoOp),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            HealingStatus.ReadyForHealing,
            typeof(ReadyForHealingEvent),
            false
        );
    }
}
