/*
 * Defines the staging workflow as a read-only table that maps each StageStatus to one state
 * object. Each state object carries a forward Progression transition and a rollback Compensation
 * transition. Each transition names a command type to send, the status and event type paired with
 * success, and the status and event type paired with failure. A caller of StateMap looks up the
 * current status, sends that command with the payload, and records whichever status and event
 * result. The forward chain runs NotStaged, ReadyForStage, SoftLinkedVersion,
 * PostInstallHooksFinished, ShortcutsCreated, AppAddedToRegistry, FirewallRulesUpdated and Staged,
 * and each Failed status can either retry its step or undo it back to an earlier state.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using InTouch.Domain;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Events;

namespace InTouch.Workflows.StateMachine.Generated;

// DEV: Document States
// 1) NotStaged - Initial
// 2) ReadyForStage
// 3) FailedToRemoveStagedApp
// 4) FailedLinkingToVersion
// 5) FailedUnlinkingVersionState
// 6) SoftLinkedVersion
// 7) FailedPostInstallHooks
// 8) FailedRemovingPostInstallHooks
// 9) PostInstallHooksFinishedState
// 10) FailedCreatingShortcutsState
// 11) FailedRemovingShortcutsState
// 12) ShortcutsCreatedState
// 13) FailedAddingAppToRegistryState
// 14) FailedRemovingAppFromRegistryState
// 15) AppAddedToRegistryState
// 16) FailedUpdatingFirewallRulesState
// 17) FailedRemovingFirewallRulesState
// 18) FirewallRulesUpdatedState
// 19) FailedStartingWindowsServiceState
// 20) FailedRemovingWindowsServiceState
// 21) UnstagedState - Final
// 22) StagedState - Final

public class StagingStates
{
    /// <summary>
    /// Holds exactly one state instance for each of 22 statuses. The instances are built once, when
    /// StagingStates is first used, and the same instance is returned by every lookup. Wrapping the
    /// table in ReadOnlyDictionary stops callers from adding, removing or replacing entries. A
    /// repeated key in the initializer would throw while the type initializes. A status left out
    /// here would make the indexer throw KeyNotFoundException. So a new StageStatus value that
    /// needs a state must get its entry here together with its state class.
    /// </summary>
    public static IReadOnlyDictionary<StageStatus, IState<StageStatus>> StateMap { get; } =
        new ReadOnlyDictionary<StageStatus, IState<StageStatus>>(
            new Dictionary<StageStatus, IState<StageStatus>>
            {
                { StageStatus.NotStaged, new NotStagedState() },
                { StageStatus.ReadyForStage, new ReadyForStageState() },
                { StageStatus.FailedToRemoveStagedApp, new FailedToRemoveStagedAppState() },
                { StageStatus.FailedLinkingToVersion, new FailedLinkingToVersionState() },
                { StageStatus.FailedUnlinkingVersion, new FailedUnlinkingVersionState() },
                { StageStatus.SoftLinkedVersion, new SoftLinkedVersionState() },
                { StageStatus.FailedPostInstallHooks, new FailedPostInstallHooksState() },
                { StageStatus.FailedRemovingPostInstallHooks, new FailedRemovingPostInstallHooksState() },
                { StageStatus.PostInstallHooksFinished, new PostInstallHooksFinishedState() },
                { StageStatus.FailedCreatingShortcuts, new FailedCreatingShortcutsState() },
                { StageStatus.FailedRemovingShortcuts, new FailedRemovingShortcutsState() },
                { StageStatus.ShortcutsCreated, new ShortcutsCreatedState() },
                { StageStatus.FailedAddingAppToRegistry, new FailedAddingAppToRegistryState() },
                { StageStatus.FailedRemovingAppFromRegistry, new FailedRemovingAppFromRegistryState() },
                { StageStatus.AppAddedToRegistry, new AppAddedToRegistryState() },
                { StageStatus.FailedUpdatingFirewallRules, new FailedUpdatingFirewallRulesState() },
                { StageStatus.FailedRemovingFirewallRules, new FailedRemovingFirewallRulesState() },
                { StageStatus.FirewallRulesUpdated, new FirewallRulesUpdatedState() },
                { StageStatus.FailedStartingWindowsService, new FailedStartingWindowsServiceState() },
                { StageStatus.FailedRemovingWindowsService, new FailedRemovingWindowsServiceState() },
                { StageStatus.Unstaged, new UnstagedState() },
                { StageStatus.Staged, new StagedState() },
            }
        );

    /// <summary>
    /// Commands sent by the transitions below. Each one only passes its WorkflowPayload on to
    /// WorkflowTransitionCommand, and the transitions refer to them by type alone. PrepareToStage
    /// is sent only from NotStaged, and its success leads to ReadyForStage.
    /// </summary>
    public class PrepareToStage(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Sent forward from ReadyForStage and also sent as the forward retry from
    /// FailedToRemoveStagedApp, FailedLinkingToVersion and FailedUnlinkingVersion. Every one of
    /// these leads to SoftLinkedVersion on success and FailedLinkingToVersion on failure.
    /// </summary>
    public class SoftLinkVersionFolder(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Sent forward from SoftLinkedVersion and from both post-install-hook failure states; success
    /// reaches PostInstallHooksFinished.
    /// </summary>
    public class AddPostInstallHooks(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Sent forward from PostInstallHooksFinished and from both shortcut failure states; success
    /// reaches ShortcutsCreated.
    /// </summary>
    public class CreateShortcuts(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Sent forward from ShortcutsCreated and from both registry failure states; success reaches
    /// AppAddedToRegistry.
    /// </summary>
    public class AddAppToRegistry(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Sent forward from AppAddedToRegistry and from both firewall failure states; success reaches
    /// FirewallRulesUpdated.
    /// </summary>
    public class UpdateFirewallRules(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// The last forward command and the only one whose success reaches Staged. Its failure status
    /// is FailedStartingWindowsService rather than a name built from the command.
    /// </summary>
    public class InstallWindowsService(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// The undo commands begin here. Each undo command reverses one forward step and, on success,
    /// lands on the state that came before that step. RemoveStagedApp takes ReadyForStage, or
    /// FailedToRemoveStagedApp, back to NotStaged.
    /// </summary>
    public class RemoveStagedApp(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Used as compensation by SoftLinkedVersion and by both linking failure states; success
    /// returns to ReadyForStage.
    /// </summary>
    public class UnlinkVersion(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Used as compensation by PostInstallHooksFinished and by both hook failure states; success
    /// returns to SoftLinkedVersion.
    /// </summary>
    public class RemovePostInstallHooks(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Used as compensation by ShortcutsCreated and by both shortcut failure states; success
    /// returns to PostInstallHooksFinished.
    /// </summary>
    public class RemoveShortcuts(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Used as compensation by AppAddedToRegistry and by both registry failure states; success
    /// returns to ShortcutsCreated.
    /// </summary>
    public class RemoveAppFromRegistry(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Used as compensation by FirewallRulesUpdated and by both firewall failure states; success
    /// returns to AppAddedToRegistry.
    /// </summary>
    public class RemoveFirewallRules(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Used as compensation by Staged, Unstaged and both windows-service failure states. In all
    /// four cases success returns to FirewallRulesUpdated.
    /// </summary>
    public class RemoveWindowsService(WorkflowPayload payload) : WorkflowTransitionCommand(payload);

    /// <summary>
    /// Success events, one for each status a transition can reach on success. Like the commands,
    /// they carry only the payload and are told apart by type.
    /// </summary>
    public class ReadyForStageEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    public class SoftLinkedVersionEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    public class PostInstallHooksFinishedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    public class ShortcutsCreatedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    public class AppAddedToRegistryEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    public class FirewallRulesUpdatedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    public class StagedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    public class UnstagedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);
    
    /// <summary>
    /// Paired with NotStaged in three places: a failed PrepareToStage, a successful
    /// RemoveStagedApp, and NotStaged's own NoOp compensation.
    /// </summary>
    public class NotStagedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

    /// <summary>
    /// Failure events differ from the success events only in also implementing
    /// IManifestBaseStepFailedEvent, so a single interface check separates a failed step from a
    /// finished one. Each Failed status in the map is paired with the event of the same name, and
    /// both outcomes of every transition use that pairing.
    /// </summary>
    public class FailedLinkingToVersionEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedLinkingToVersionEvent(WorkflowPayload payload) : base(payload) { }
    }
    
    public class FailedPostInstallHooksEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedPostInstallHooksEvent(WorkflowPayload payload) : base(payload) { }
    }
    
    public class FailedCreatingShortcutsEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedCreatingShortcutsEvent(WorkflowPayload payload) : base(payload) { }
    }
    
    public class FailedAddingAppToRegistryEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedAddingAppToRegistryEvent(WorkflowPayload payload) : base(payload) { }
    }

    public class FailedUpdatingFirewallRulesEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedUpdatingFirewallRulesEvent(WorkflowPayload payload) : base(payload) { }
    }

    public class FailedStartingWindowsServiceEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedStartingWindowsServiceEvent(WorkflowPayload payload) : base(payload) { }
    }

    /// <summary>
    /// The failure events for undo commands start here. There are seven of them, one for each
    /// compensation command, and they follow the six failure events for forward commands above.
    /// </summary>
    public class FailedToRemoveStagedAppEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToRemoveStagedAppEvent(WorkflowPayload payload) : base(payload) { }
    }
    
    public class FailedUnlinkingVersionEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedUnlinkingVersionEvent(WorkflowPayload payload) : base(payload) { }
    }

    public class FailedRemovingPostInstallHooksEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedRemovingPostInstallHooksEvent(WorkflowPayload payload) : base(payload) { }
    }
    
    public class FailedRemovingShortcutsEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedRemovingShortcutsEvent(WorkflowPayload payload) : base(payload) { }
    }
    
    public class FailedRemovingAppFromRegistryEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedRemovingAppFromRegistryEvent(WorkflowPayload payload) : base(payload) { }
    }

    public class FailedRemovingFirewallRulesEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedRemovingFirewallRulesEvent(WorkflowPayload payload) : base(payload) { }
    }

    public class FailedRemovingWindowsServiceEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedRemovingWindowsServiceEvent(WorkflowPayload payload) : base(payload) { }
    }

    /// <summary>
    /// The starting state; it is also a stop state. A failed PrepareToStage does not move to a
    /// Failed status. It leaves the workflow at NotStaged with NotStagedEvent.
    /// </summary>
    public class NotStagedState : StateDefinition<StageStatus>, IsInitialState, IsStopState
    {
        public override StageStatus State => StageStatus.NotStaged;
        /// <summary>
        /// Every StepInfo in this file passes 8 first. The second value goes up by one at each
        /// forward state: 1 here, 2 at ReadyForStage, and so on up to 7 at FirewallRulesUpdated and
        /// Staged. The fourth value goes down along the same chain: 8, 8, 7, 6, 5, 4, 3, 2. Each
        /// number is followed by the OperationStepsEnum value it is paired with.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            1,
            OperationStepsEnum.WaitingInQueue,
            8,
            OperationStepsEnum.NotStarted);
        
        /// <summary>
        /// The arguments, in order, are the direction, the command type to send, the success status
        /// and event, the failure status and event, and a flag that is false in every transition in
        /// this file.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(PrepareToStage),
                StageStatus.ReadyForStage,
                typeof(ReadyForStageEvent),
                StageStatus.NotStaged,
                typeof(NotStagedEvent),
                false);
        
        /// <summary>
        /// Compensation sends NoOp and names NotStaged for both outcomes, so rolling back from the
        /// start leaves the status and event unchanged.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(NoOp),
                StageStatus.NotStaged,
                typeof(NotStagedEvent),
                StageStatus.NotStaged,
                typeof(NotStagedEvent),
                false);
    }
    
    /// <summary>
    /// The first working state. Like every success state between NotStaged and the two final
    /// states, it implements none of the marker interfaces, so it is neither a stop state nor a
    /// fail state.
    /// </summary>
    public class ReadyForStageState : StateDefinition<StageStatus>
    {
        public override StageStatus State => StageStatus.ReadyForStage;
        /// <summary>
        /// Has the same four step values as FailedToRemoveStagedAppState, so a failed
        /// RemoveStagedApp does not change the step position the workflow shows.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            2,
            OperationStepsEnum.MigratingFiles,
            8,
            OperationStepsEnum.CleanupHotUpdate);
        
        /// <summary>
        /// Sends SoftLinkVersionFolder, which moves to SoftLinkedVersion on success or to
        /// FailedLinkingToVersion on failure.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(SoftLinkVersionFolder),
                StageStatus.SoftLinkedVersion,
                typeof(SoftLinkedVersionEvent),
                StageStatus.FailedLinkingToVersion,
                typeof(FailedLinkingToVersionEvent),
                false);
        
        /// <summary>
        /// Undoes the staging start with RemoveStagedApp. Success returns to NotStaged; failure
        /// stops the workflow in FailedToRemoveStagedApp.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveStagedApp),
                StageStatus.NotStaged,
                typeof(NotStagedEvent),
                StageStatus.FailedToRemoveStagedApp,
                typeof(FailedToRemoveStagedAppEvent),
                false);
    }
    
    /// <summary>
    /// A fail and stop state reached when RemoveStagedApp fails. Its StepInfo and both transitions
    /// are identical to ReadyForStageState's. From here the workflow can therefore go forward again
    /// through SoftLinkVersionFolder or retry RemoveStagedApp, with the same outcomes as before.
    /// </summary>
    public class FailedToRemoveStagedAppState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedToRemoveStagedApp;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            2,
            OperationStepsEnum.MigratingFiles,
            8,
            OperationStepsEnum.CleanupHotUpdate);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(SoftLinkVersionFolder),
                StageStatus.SoftLinkedVersion,
                typeof(SoftLinkedVersionEvent),
                StageStatus.FailedLinkingToVersion,
                typeof(FailedLinkingToVersionEvent),
                false);
        
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveStagedApp),
                StageStatus.NotStaged,
                typeof(NotStagedEvent),
                StageStatus.FailedToRemoveStagedApp,
                typeof(FailedToRemoveStagedAppEvent),
                false);
    }
    
    /// <summary>
    /// Reached when SoftLinkVersionFolder fails. Progression retries the same command with the same
    /// two outcomes. Compensation runs UnlinkVersion, which returns to ReadyForStage or, if it
    /// fails, moves to FailedUnlinkingVersion.
    /// </summary>
    public class FailedLinkingToVersionState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedLinkingToVersion;
        /// <summary>
        /// Keeps ReadyForStage's forward values (2, MigratingFiles) but takes SoftLinkedVersion's
        /// fourth value (7, AddingVersionFolder), which belongs to the step that failed. Every
        /// later Failed state uses the same mix: the forward values of the state before the step,
        /// and the fourth value of the state the step was meant to reach.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            2,
            OperationStepsEnum.MigratingFiles,
            7,
            OperationStepsEnum.AddingVersionFolder);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(SoftLinkVersionFolder),
                StageStatus.SoftLinkedVersion,
                typeof(SoftLinkedVersionEvent),
                StageStatus.FailedLinkingToVersion,
                typeof(FailedLinkingToVersionEvent),
                false);
        
        /// <summary>
        /// Shares this compensation with SoftLinkedVersionState, so undoing a failed link and
        /// undoing a successful link run the same command and end in the same places.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(UnlinkVersion),
                StageStatus.ReadyForStage,
                typeof(ReadyForStageEvent),
                StageStatus.FailedUnlinkingVersion,
                typeof(FailedUnlinkingVersionEvent),
                false);
    }
    
    /// <summary>
    /// Reached when UnlinkVersion fails, whether from SoftLinkedVersion, from
    /// FailedLinkingToVersion or from a retry here. Its StepInfo and transitions copy
    /// FailedLinkingToVersionState's. A forward retry therefore runs SoftLinkVersionFolder, and a
    /// failure of that lands in FailedLinkingToVersion, not in this state.
    /// </summary>
    public class FailedUnlinkingVersionState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedUnlinkingVersion;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            2,
            OperationStepsEnum.MigratingFiles,
            7,
            OperationStepsEnum.AddingVersionFolder);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(SoftLinkVersionFolder),
                StageStatus.SoftLinkedVersion,
                typeof(SoftLinkedVersionEvent),
                StageStatus.FailedLinkingToVersion,
                typeof(FailedLinkingToVersionEvent),
                false);
        
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(UnlinkVersion),
                StageStatus.ReadyForStage,
                typeof(ReadyForStageEvent),
                StageStatus.FailedUnlinkingVersion,
                typeof(FailedUnlinkingVersionEvent),
                false);
    }
    
    /// <summary>
    /// The state after a successful link. It is the first state whose compensation undoes a
    /// completed step rather than a failed one.
    /// </summary>
    public class SoftLinkedVersionState : StateDefinition<StageStatus>
    {
        public override StageStatus State => StageStatus.SoftLinkedVersion;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            3,
            OperationStepsEnum.CleanupWorkingFiles,
            7,
            OperationStepsEnum.AddingVersionFolder);
        
        /// <summary>
        /// Sends AddPostInstallHooks, which leads to PostInstallHooksFinished on success or
        /// FailedPostInstallHooks on failure.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(AddPostInstallHooks),
                StageStatus.PostInstallHooksFinished,
                typeof(PostInstallHooksFinishedEvent),
                StageStatus.FailedPostInstallHooks,
                typeof(FailedPostInstallHooksEvent),
                false);
        
        /// <summary>
        /// Rolls back to ReadyForStage through UnlinkVersion. From ReadyForStage, a further
        /// compensation runs RemoveStagedApp down to NotStaged.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(UnlinkVersion),
                StageStatus.ReadyForStage,
                typeof(ReadyForStageEvent),
                StageStatus.FailedUnlinkingVersion,
                typeof(FailedUnlinkingVersionEvent),
                false);
    }
    
    /// <summary>
    /// Reached when AddPostInstallHooks fails. A retry runs AddPostInstallHooks again. Compensation
    /// runs RemovePostInstallHooks back to SoftLinkedVersion, from which the next compensation can
    /// unlink the version.
    /// </summary>
    public class FailedPostInstallHooksState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedPostInstallHooks;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            3,
            OperationStepsEnum.CleanupWorkingFiles,
            6,
            OperationStepsEnum.RunningPostInstallHooks);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(AddPostInstallHooks),
                StageStatus.PostInstallHooksFinished,
                typeof(PostInstallHooksFinishedEvent),
                StageStatus.FailedPostInstallHooks,
                typeof(FailedPostInstallHooksEvent),
                false);
        
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemovePostInstallHooks),
                StageStatus.SoftLinkedVersion,
                typeof(SoftLinkedVersionEvent),
                StageStatus.FailedRemovingPostInstallHooks,
                typeof(FailedRemovingPostInstallHooksEvent),
                false);
    }
    
    /// <summary>
    /// Identical to FailedPostInstallHooksState apart from State, so its retry and its undo are the
    /// same two transitions. Each later pair of failure states for one step follows this pattern:
    /// the failed forward state and the failed undo state share their StepInfo and both
    /// transitions.
    /// </summary>
    public class FailedRemovingPostInstallHooksState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedRemovingPostInstallHooks;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            3,
            OperationStepsEnum.CleanupWorkingFiles,
            6,
            OperationStepsEnum.RunningPostInstallHooks);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(AddPostInstallHooks),
                StageStatus.PostInstallHooksFinished,
                typeof(PostInstallHooksFinishedEvent),
                StageStatus.FailedPostInstallHooks,
                typeof(FailedPostInstallHooksEvent),
                false);
        
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemovePostInstallHooks),
                StageStatus.SoftLinkedVersion,
                typeof(SoftLinkedVersionEvent),
                StageStatus.FailedRemovingPostInstallHooks,
                typeof(FailedRemovingPostInstallHooksEvent),
                false);
    }
    
    /// <summary>
    /// The state after the post-install hooks finish.
    /// </summary>
    public class PostInstallHooksFinishedState : StateDefinition<StageStatus>
    {
        public override StageStatus State => StageStatus.PostInstallHooksFinished;
        /// <summary>
        /// Forward values 4 with UpdatingRegistry; the fourth value is 6 with
        /// RunningPostInstallHooks, which FailedPostInstallHooks shares.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            4,
            OperationStepsEnum.UpdatingRegistry,
            6,
            OperationStepsEnum.RunningPostInstallHooks);
        
        /// <summary>
        /// Sends CreateShortcuts, which leads to ShortcutsCreated on success or
        /// FailedCreatingShortcuts on failure.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(CreateShortcuts),
                StageStatus.ShortcutsCreated,
                typeof(ShortcutsCreatedEvent),
                StageStatus.FailedCreatingShortcuts,
                typeof(FailedCreatingShortcutsEvent),
                false);
        
        /// <summary>
        /// The same RemovePostInstallHooks compensation as both hook failure states, returning to
        /// SoftLinkedVersion or stopping in FailedRemovingPostInstallHooks.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemovePostInstallHooks),
                StageStatus.SoftLinkedVersion,
                typeof(SoftLinkedVersionEvent),
                StageStatus.FailedRemovingPostInstallHooks,
                typeof(FailedRemovingPostInstallHooksEvent),
                false);
    }
    
    /// <summary>
    /// Reached when CreateShortcuts fails. A retry repeats CreateShortcuts, and compensation runs
    /// RemoveShortcuts.
    /// </summary>
    public class FailedCreatingShortcutsState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedCreatingShortcuts;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            4,
            OperationStepsEnum.UpdatingRegistry,
            5,
            OperationStepsEnum.AddingShortcuts);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(CreateShortcuts),
                StageStatus.ShortcutsCreated,
                typeof(ShortcutsCreatedEvent),
                StageStatus.FailedCreatingShortcuts,
                typeof(FailedCreatingShortcutsEvent),
                false);
        
        /// <summary>
        /// A successful RemoveShortcuts returns to PostInstallHooksFinished. A failed one stops in
        /// FailedRemovingShortcuts.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveShortcuts),
                StageStatus.PostInstallHooksFinished,
                typeof(PostInstallHooksFinishedEvent),
                StageStatus.FailedRemovingShortcuts,
                typeof(FailedRemovingShortcutsEvent),
                false);
    }
    
    /// <summary>
    /// Identical to FailedCreatingShortcutsState apart from State. Retrying from here runs
    /// CreateShortcuts, not RemoveShortcuts.
    /// </summary>
    public class FailedRemovingShortcutsState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedRemovingShortcuts;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            4,
            OperationStepsEnum.UpdatingRegistry,
            5,
            OperationStepsEnum.AddingShortcuts);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(CreateShortcuts),
                StageStatus.ShortcutsCreated,
                typeof(ShortcutsCreatedEvent),
                StageStatus.FailedCreatingShortcuts,
                typeof(FailedCreatingShortcutsEvent),
                false);
        
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveShortcuts),
                StageStatus.PostInstallHooksFinished,
                typeof(PostInstallHooksFinishedEvent),
                StageStatus.FailedRemovingShortcuts,
                typeof(FailedRemovingShortcutsEvent),
                false);
    }
    
    /// <summary>
    /// The state after shortcuts are created. It is the only state in this file whose second and
    /// fourth step values are equal (5 and 5).
    /// </summary>
    public class ShortcutsCreatedState : StateDefinition<StageStatus>
    {
        public override StageStatus State => StageStatus.ShortcutsCreated;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            5,
            OperationStepsEnum.SettingSettings,
            5,
            OperationStepsEnum.AddingShortcuts);

        /// <summary>
        /// Sends AddAppToRegistry, which leads to AppAddedToRegistry on success or
        /// FailedAddingAppToRegistry on failure.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(AddAppToRegistry),
                StageStatus.AppAddedToRegistry,
                typeof(AppAddedToRegistryEvent),
                StageStatus.FailedAddingAppToRegistry,
                typeof(FailedAddingAppToRegistryEvent),
                false);
            
        /// <summary>
        /// The same RemoveShortcuts compensation as both shortcut failure states.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveShortcuts),
                StageStatus.PostInstallHooksFinished,
                typeof(PostInstallHooksFinishedEvent),
                StageStatus.FailedRemovingShortcuts,
                typeof(FailedRemovingShortcutsEvent),
                false);
    }
    
    /// <summary>
    /// Reached when AddAppToRegistry fails. A retry repeats it, and compensation runs
    /// RemoveAppFromRegistry back to ShortcutsCreated.
    /// </summary>
    public class FailedAddingAppToRegistryState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedAddingAppToRegistry;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            5,
            OperationStepsEnum.SettingSettings,
            4,
            OperationStepsEnum.UpdatingSchema);

        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(AddAppToRegistry),
                StageStatus.AppAddedToRegistry,
                typeof(AppAddedToRegistryEvent),
                StageStatus.FailedAddingAppToRegistry,
                typeof(FailedAddingAppToRegistryEvent),
                false);
            
        /// <summary>
        /// If RemoveAppFromRegistry also fails, the workflow stops in
        /// FailedRemovingAppFromRegistry, whose transitions match these.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveAppFromRegistry),
                StageStatus.ShortcutsCreated,
                typeof(ShortcutsCreatedEvent),
                StageStatus.FailedRemovingAppFromRegistry,
                typeof(FailedRemovingAppFromRegistryEvent),
                false);
    }
    
    /// <summary>
    /// Identical to FailedAddingAppToRegistryState apart from State. Retrying from here runs
    /// AddAppToRegistry.
    /// </summary>
    public class FailedRemovingAppFromRegistryState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedRemovingAppFromRegistry;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            5,
            OperationStepsEnum.SettingSettings,
            4,
            OperationStepsEnum.UpdatingSchema);

        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(AddAppToRegistry),
                StageStatus.AppAddedToRegistry,
                typeof(AppAddedToRegistryEvent),
                StageStatus.FailedAddingAppToRegistry,
                typeof(FailedAddingAppToRegistryEvent),
                false);
        
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveAppFromRegistry),
                StageStatus.ShortcutsCreated,
                typeof(ShortcutsCreatedEvent),
                StageStatus.FailedRemovingAppFromRegistry,
                typeof(FailedRemovingAppFromRegistryEvent),
                false);
    }
    
    /// <summary>
    /// The state after the app is added to the registry.
    /// </summary>
    public class AppAddedToRegistryState : StateDefinition<StageStatus>
    {
        public override StageStatus State => StageStatus.AppAddedToRegistry;
        /// <summary>
        /// Forward values 6 with CreatingServices; the fourth value is 4 with UpdatingSchema, which
        /// both registry failure states share.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            6,
            OperationStepsEnum.CreatingServices,
            4,
            OperationStepsEnum.UpdatingSchema);

        /// <summary>
        /// Sends UpdateFirewallRules, which leads to FirewallRulesUpdated on success or
        /// FailedUpdatingFirewallRules on failure.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(UpdateFirewallRules),
                StageStatus.FirewallRulesUpdated,
                typeof(FirewallRulesUpdatedEvent),
                StageStatus.FailedUpdatingFirewallRules,
                typeof(FailedUpdatingFirewallRulesEvent),
                false);
            
        /// <summary>
        /// The same RemoveAppFromRegistry compensation as both registry failure states.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveAppFromRegistry),
                StageStatus.ShortcutsCreated,
                typeof(ShortcutsCreatedEvent),
                StageStatus.FailedRemovingAppFromRegistry,
                typeof(FailedRemovingAppFromRegistryEvent),
                false);
    }
    
    /// <summary>
    /// Reached when UpdateFirewallRules fails. A retry repeats it, and compensation runs
    /// RemoveFirewallRules back to AppAddedToRegistry.
    /// </summary>
    public class FailedUpdatingFirewallRulesState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedUpdatingFirewallRules;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            6,
            OperationStepsEnum.CreatingServices,
            3,
            OperationStepsEnum.UpdatingFirewallRules);

        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(UpdateFirewallRules),
                StageStatus.FirewallRulesUpdated,
                typeof(FirewallRulesUpdatedEvent),
                StageStatus.FailedUpdatingFirewallRules,
                typeof(FailedUpdatingFirewallRulesEvent),
                false);
            
        /// <summary>
        /// If RemoveFirewallRules also fails, the workflow stops in FailedRemovingFirewallRules.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveFirewallRules),
                StageStatus.AppAddedToRegistry,
                typeof(AppAddedToRegistryEvent),
                StageStatus.FailedRemovingFirewallRules,
                typeof(FailedRemovingFirewallRulesEvent),
                false);
    }
    
    /// <summary>
    /// Identical to FailedUpdatingFirewallRulesState apart from State. Retrying from here runs
    /// UpdateFirewallRules.
    /// </summary>
    public class FailedRemovingFirewallRulesState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedRemovingFirewallRules;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            6,
            OperationStepsEnum.CreatingServices,
            3,
            OperationStepsEnum.UpdatingFirewallRules);

        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(UpdateFirewallRules),
                StageStatus.FirewallRulesUpdated,
                typeof(FirewallRulesUpdatedEvent),
                StageStatus.FailedUpdatingFirewallRules,
                typeof(FailedUpdatingFirewallRulesEvent),
                false);
            
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveFirewallRules),
                StageStatus.AppAddedToRegistry,
                typeof(AppAddedToRegistryEvent),
                StageStatus.FailedRemovingFirewallRules,
                typeof(FailedRemovingFirewallRulesEvent),
                false);
    }
    
    /// <summary>
    /// The last intermediate state. Its progression is the only one from a success state that can
    /// reach the Staged final state.
    /// </summary>
    public class FirewallRulesUpdatedState : StateDefinition<StageStatus>
    {
        public override StageStatus State => StageStatus.FirewallRulesUpdated;
        /// <summary>
        /// The second value reaches 7 here, the highest in the file. It is paired with
        /// FinalizingSetup.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            7,
            OperationStepsEnum.FinalizingSetup,
            3,
            OperationStepsEnum.UpdatingFirewallRules);
        
        /// <summary>
        /// Sends InstallWindowsService. Success moves to Staged with StagedEvent; failure moves to
        /// FailedStartingWindowsService.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(InstallWindowsService),
                StageStatus.Staged,
                typeof(StagedEvent),
                StageStatus.FailedStartingWindowsService,
                typeof(FailedStartingWindowsServiceEvent),
                false);
            
        /// <summary>
        /// The same RemoveFirewallRules compensation as both firewall failure states.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveFirewallRules),
                StageStatus.AppAddedToRegistry,
                typeof(AppAddedToRegistryEvent),
                StageStatus.FailedRemovingFirewallRules,
                typeof(FailedRemovingFirewallRulesEvent),
                false);
    }
    
    /// <summary>
    /// Reached when InstallWindowsService fails. A retry repeats it, and compensation runs
    /// RemoveWindowsService back to FirewallRulesUpdated.
    /// </summary>
    public class FailedStartingWindowsServiceState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedStartingWindowsService;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            7,
            OperationStepsEnum.FinalizingSetup,
            2,
            OperationStepsEnum.StartingService);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(InstallWindowsService),
                StageStatus.Staged,
                typeof(StagedEvent),
                StageStatus.FailedStartingWindowsService,
                typeof(FailedStartingWindowsServiceEvent),
                false);
            
        /// <summary>
        /// If RemoveWindowsService fails, the workflow stops in FailedRemovingWindowsService. Its
        /// retry still runs InstallWindowsService.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveWindowsService),
                StageStatus.FirewallRulesUpdated,
                typeof(FirewallRulesUpdatedEvent),
                StageStatus.FailedRemovingWindowsService,
                typeof(FailedRemovingWindowsServiceEvent),
                false);
    }
    
    /// <summary>
    /// Identical to FailedStartingWindowsServiceState apart from State. From here a retry can still
    /// reach Staged.
    /// </summary>
    public class FailedRemovingWindowsServiceState : StateDefinition<StageStatus>, IsFailState, IsStopState
    {
        public override StageStatus State => StageStatus.FailedRemovingWindowsService;
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            7,
            OperationStepsEnum.FinalizingSetup,
            2,
            OperationStepsEnum.StartingService);
        
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(InstallWindowsService),
                StageStatus.Staged,
                typeof(StagedEvent),
                StageStatus.FailedStartingWindowsService,
                typeof(FailedStartingWindowsServiceEvent),
                false);
            
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveWindowsService),
                StageStatus.FirewallRulesUpdated,
                typeof(FirewallRulesUpdatedEvent),
                StageStatus.FailedRemovingWindowsService,
                typeof(FailedRemovingWindowsServiceEvent),
                false);
    }
    
    /// <summary>
    /// A final stop state. Its progression sends NoOp and names Unstaged for both outcomes, so
    /// going forward leaves it where it is. Its compensation is the same RemoveWindowsService
    /// transition as Staged's. In this map, only Unstaged's own progression targets Unstaged.
    /// </summary>
    public class UnstagedState : StateDefinition<StageStatus>, IsFinalState, IsStopState
    {
        public override StageStatus State => StageStatus.Unstaged;
        /// <summary>
        /// The forward value is 0 with NotStarted, the only zero in this file. The fourth value
        /// matches Staged's (2, StartingService).
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            0,
            OperationStepsEnum.NotStarted,
            2,
            OperationStepsEnum.StartingService);
        
        /// <summary>
        /// Both outcomes name Unstaged and UnstagedEvent, so a forward request here always yields
        /// the same status.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(NoOp),
                StageStatus.Unstaged,
                typeof(UnstagedEvent),
                StageStatus.Unstaged,
                typeof(UnstagedEvent),
                false);
            
        /// <summary>
        /// Rolling back from Unstaged removes the Windows service and, on success, returns to
        /// FirewallRulesUpdated, exactly as from Staged.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveWindowsService),
                StageStatus.FirewallRulesUpdated,
                typeof(FirewallRulesUpdatedEvent),
                StageStatus.FailedRemovingWindowsService,
                typeof(FailedRemovingWindowsServiceEvent),
                false);
    }
    
    /// <summary>
    /// A final stop state. It is reached only by a successful InstallWindowsService, sent from
    /// FirewallRulesUpdated or from one of the two windows-service failure states.
    /// </summary>
    public class StagedState : StateDefinition<StageStatus>, IsFinalState, IsStopState
    {
        public override StageStatus State => StageStatus.Staged;
        /// <summary>
        /// Keeps FirewallRulesUpdated's forward value 7 but pairs it with NotStarted instead of
        /// FinalizingSetup.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(
            8,
            7,
            OperationStepsEnum.NotStarted,
            2,
            OperationStepsEnum.StartingService);

        /// <summary>
        /// Progression sends NoOp and keeps Staged for both outcomes, so nothing moves forward once
        /// staging is complete.
        /// </summary>
        protected override Transition<StageStatus> Progression { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Progression,
                typeof(NoOp),
                StageStatus.Staged,
                typeof(StagedEvent),
                StageStatus.Staged,
                typeof(StagedEvent),
                false);
            
        /// <summary>
        /// A full rollback starts here. Each successful compensation steps back one state: from
        /// Staged to FirewallRulesUpdated, AppAddedToRegistry, ShortcutsCreated,
        /// PostInstallHooksFinished, SoftLinkedVersion, ReadyForStage and finally NotStaged. That
        /// takes seven undo commands, and any one that fails stops the rollback in its Failed
        /// state.
        /// </summary>
        protected override Transition<StageStatus> Compensation { get; } =
            new Transition<StageStatus>(
                TransitionDirection.Compensation,
                typeof(RemoveWindowsService),
                StageStatus.FirewallRulesUpdated,
                typeof(FirewallRulesUpdatedEvent),
                StageStatus.FailedRemovingWindowsService,
                typeof(FailedRemovingWindowsServiceEvent),
                false);
    }
}
