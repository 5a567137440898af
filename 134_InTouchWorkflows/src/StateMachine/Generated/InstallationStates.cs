/*
 * Describes the installation workflow as data only, as a state machine over InstallationStatus. It
 * has a read-only map from each status to a state object, the command types that drive each step,
 * and the event types that go with each status a step can reach. Every state object sets a State
 * value, a StepInfo, and two Transition objects, Progression and Compensation. Each transition
 * names a command type and two status-and-event pairs, one per outcome. Following the first pair
 * of each Progression from NotInstalled gives the chain ReadyForInstallation,
 * InstalledRelatedApps, DownloadedFiles, CreatedVersionFolder, FontsInstalled,
 * InstalledPreRequisites, PreRequisitesOperational, Installed, and the Compensation transitions
 * walk that chain backwards. None of the classes holds logic: commands and events only pass a
 * WorkflowPayload to their base, and states differ only in the values they set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using InTouch.Domain;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.Workflows.MediatR;
using InTouch.Workflows.MediatR.Events;
using InTouch.MediatR.Definitions;
using MediatR;

namespace InTouch.Workflows.StateMachine.Generated;

/// <summary>
/// Acts as a container with no instance members: the static StateMap and every nested command,
/// event and state type are reached through this class name.
/// </summary>
public class InstallationStates
{
    /// <summary>
    /// Built once by the static initializer and wrapped in a ReadOnlyDictionary, so callers can
    /// read entries but cannot add, remove or replace them. Each state object is one instance
    /// shared by every lookup, which works because the state classes only hold get-only values set
    /// at construction. The inner initializer uses indexer assignment, so a key written twice would
    /// keep the last state without an error. Each of the 22 entries has a key equal to the State
    /// value of the object it maps to. Reading an unmapped status through the indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public static IReadOnlyDictionary<InstallationStatus, IState<InstallationStatus>> StateMap { get; } = new ReadOnlyDictionary<InstallationStatus, IState<InstallationStatus>>(
        new Dictionary<InstallationStatus, IState<InstallationStatus>>
        {
            [InstallationStatus.NotInstalled] = new NotInstalledState(),
            [InstallationStatus.ReadyForInstallation] = new ReadyForInstallationState(),
            [InstallationStatus.FailedToRemoveApp] = new FailedToRemoveAppState(),
            [InstallationStatus.FailedToInstallRelatedApps] = new FailedToInstallRelatedAppsState(),
            [InstallationStatus.InstalledRelatedApps] = new InstalledRelatedAppsState(),
            [InstallationStatus.FailedToRemoveRelatedAppsLink] = new FailedToRemoveRelatedAppsLinkState(),
            [InstallationStatus.FailedToDownloadFiles] = new FailedToDownloadFilesState(),
            [InstallationStatus.FailedToRemoveOrphanFiles] = new FailedToRemoveOrphanFilesState(),
            [InstallationStatus.DownloadedFiles] = new DownloadedFilesState(),
            [InstallationStatus.FailedToCreateVersionFolder] = new FailedToCreateVersionFolderState(),
            [InstallationStatus.FailedToRemoveVersionFolder] = new FailedToRemoveVersionFolderState(),
            [InstallationStatus.CreatedVersionFolder] = new CreatedVersionFolderState(),
            [InstallationStatus.FailedToInstallFonts] = new FailedToInstallFontsState(),
            [InstallationStatus.FailedToRemoveFonts] = new FailedToRemoveFontsState(),
            [InstallationStatus.FontsInstalled] = new FontsInstalledState(),
            [InstallationStatus.FailedToInstallPreRequisites] = new FailedToInstallPreRequisitesState(),
            [InstallationStatus.FailedToRemovePreRequisitesLog] = new FailedToRemovePreRequisitesLogState(),
            [InstallationStatus.InstalledPreRequisites] = new InstalledPreRequisitesState(),
            [InstallationStatus.PreRequisitesRequireRestart] = new PreRequisitesRequireRestartState(),
            [InstallationStatus.PreRequisitesOperational] = new PreRequisitesOperationalState(),
            [InstallationStatus.FailedToApplyRetentionPolicy] = new FailedToApplyRetentionPolicyState(),
            [InstallationStatus.Installed] = new InstalledState()
        }
    );

    /// <summary>
    /// Command types carry nothing beyond the WorkflowPayload handed to the base class. Transition
    /// refers to them through typeof, so the class itself identifies the step. This one is the
    /// Progression command of ReadyForInstallationState and of the FailedToRemoveApp,
    /// FailedToInstallRelatedApps and FailedToRemoveRelatedAppsLink states, with
    /// InstalledRelatedApps or FailedToInstallRelatedApps as its outcomes.
    /// </summary>
    public class InstallRelatedApps : WorkflowTransitionCommand
    {
        /// <summary>
        /// Forwards the payload unchanged. Every command and event class in this file has this same
        /// single-argument constructor, so code that builds them from a payload can treat them all
        /// alike.
        /// </summary>
        public InstallRelatedApps(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Progression command of InstalledRelatedAppsState, repeated by FailedToDownloadFilesState and
    /// FailedToRemoveOrphanFilesState. Its outcomes lead to DownloadedFiles or
    /// FailedToDownloadFiles.
    /// </summary>
    public class DownloadFilesFromManifest : WorkflowTransitionCommand
    {
        public DownloadFilesFromManifest(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Progression command of DownloadedFilesState and of both version-folder failure states. Its
    /// outcomes lead to CreatedVersionFolder or FailedToCreateVersionFolder.
    /// </summary>
    public class CreateNewVersionFolder : WorkflowTransitionCommand
    {
        public CreateNewVersionFolder(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Progression command of CreatedVersionFolderState, FailedToInstallFontsState and
    /// FailedToRemoveFontsState. Its outcomes lead to FontsInstalled or FailedToInstallFonts.
    /// </summary>
    public class InstallFonts : WorkflowTransitionCommand
    {
        public InstallFonts(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Progression command of FontsInstalledState, FailedToInstallPreRequisitesState and
    /// FailedToRemovePreRequisitesLogState. Its outcomes lead to InstalledPreRequisites or
    /// FailedToInstallPreRequisites.
    /// </summary>
    public class InstallPreRequisites : WorkflowTransitionCommand
    {
        public InstallPreRequisites(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Progression command of InstalledPreRequisitesState and PreRequisitesRequireRestartState.
    /// Unlike the other forward commands, its second outcome is not a FailedTo status but
    /// PreRequisitesRequireRestart.
    /// </summary>
    public class CheckRestartRequirement : WorkflowTransitionCommand
    {
        public CheckRestartRequirement(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Last forward command, used by PreRequisitesOperationalState and
    /// FailedToApplyRetentionPolicyState. Its first outcome is Installed, which ends the chain.
    /// </summary>
    public class ApplyRetentionPolicy : WorkflowTransitionCommand
    {
        public ApplyRetentionPolicy(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// The Remove commands that follow appear only in Compensation transitions. This one is used by
    /// ReadyForInstallationState, FailedToRemoveAppState and FailedToInstallRelatedAppsState, and
    /// its outcomes lead to NotInstalled or FailedToRemoveApp.
    /// </summary>
    public class RemoveInstalledApp : WorkflowTransitionCommand
    {
        public RemoveInstalledApp(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Compensation command of InstalledRelatedAppsState and FailedToRemoveRelatedAppsLinkState.
    /// Its outcomes lead back to ReadyForInstallation or to FailedToRemoveRelatedAppsLink.
    /// </summary>
    public class RemoveRelatedAppsLink : WorkflowTransitionCommand
    {
        public RemoveRelatedAppsLink(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Shared by three Compensation transitions: those of DownloadedFilesState,
    /// FailedToDownloadFilesState and FailedToRemoveOrphanFilesState. Each of them returns to
    /// InstalledRelatedApps or stops in FailedToRemoveOrphanFiles.
    /// </summary>
    public class RemoveOrphanFiles : WorkflowTransitionCommand
    {
        public RemoveOrphanFiles(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Compensation command of CreatedVersionFolderState and both version-folder failure states.
    /// Its outcomes lead back to DownloadedFiles or to FailedToRemoveVersionFolder.
    /// </summary>
    public class RemoveVersionFolder : WorkflowTransitionCommand
    {
        public RemoveVersionFolder(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Compensation command of FontsInstalledState and both font failure states. Its outcomes lead
    /// back to CreatedVersionFolder or to FailedToRemoveFonts.
    /// </summary>
    public class RemoveFonts : WorkflowTransitionCommand
    {
        public RemoveFonts(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Compensation command of four states: InstalledPreRequisites, PreRequisitesRequireRestart,
    /// FailedToInstallPreRequisites and FailedToRemovePreRequisitesLog. In each of them the first
    /// outcome is FontsInstalled.
    /// </summary>
    public class RemovePreRequisitesLog : WorkflowTransitionCommand
    {
        public RemovePreRequisitesLog(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Events without the failed-step marker go with the nine statuses on the chain from
    /// NotInstalled to Installed. A transition always lists each event right after the status it
    /// pairs with, as this one follows ReadyForInstallation in NotInstalledState's Progression and
    /// in two Compensation transitions.
    /// </summary>
    public class ReadyForInstallationEvent : ManifestBaseEvent
    {
        public ReadyForInstallationEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class InstalledRelatedAppsEvent : ManifestBaseEvent
    {
        public InstalledRelatedAppsEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class DownloadedFilesEvent : ManifestBaseEvent
    {
        public DownloadedFilesEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class CreatedVersionFolderEvent : ManifestBaseEvent
    {
        public CreatedVersionFolderEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FontsInstalledEvent : ManifestBaseEvent
    {
        public FontsInstalledEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class InstalledPreRequisitesEvent : ManifestBaseEvent
    {
        public InstalledPreRequisitesEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class PreRequisitesOperationalEvent : ManifestBaseEvent
    {
        public PreRequisitesOperationalEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class InstalledEvent : ManifestBaseEvent
    {
        public InstalledEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Appears with NotInstalled in both outcomes of NotInstalledState's Compensation and in the
    /// second outcome of its Progression. It is also the first outcome of every transition that
    /// dispatches RemoveInstalledApp.
    /// </summary>
    public class NotInstalledEvent : ManifestBaseEvent
    {
        public NotInstalledEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Failed-step events add the IManifestBaseStepFailedEvent marker on top of ManifestBaseEvent,
    /// so code can single out failures with a type test instead of by class name. Each one is
    /// listed next to a status whose state class is marked IsFailState.
    /// </summary>
    public class FailedToInstallRelatedAppsEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToInstallRelatedAppsEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToDownloadFilesEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToDownloadFilesEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToCreateVersionFolderEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToCreateVersionFolderEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToInstallFontsEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToInstallFontsEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToInstallPreRequisitesEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToInstallPreRequisitesEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Carries the failure marker although it names the second outcome of CheckRestartRequirement.
    /// Anything keyed on IManifestBaseStepFailedEvent therefore treats a needed restart like any
    /// other failed step.
    /// </summary>
    public class PreRequisitesRequireRestartEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public PreRequisitesRequireRestartEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToApplyRetentionPolicyEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToApplyRetentionPolicyEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// The failed events from here down belong to Compensation transitions. Each names the status
    /// reached on the second outcome of a Remove command, or of a NoOp step.
    /// </summary>
    public class FailedToRemoveAppEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToRemoveAppEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToRemoveRelatedAppsLinkEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToRemoveRelatedAppsLinkEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToRemoveOrphanFilesEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToRemoveOrphanFilesEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToRemoveVersionFolderEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToRemoveVersionFolderEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToRemoveFontsEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToRemoveFontsEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    public class FailedToRemovePreRequisitesLogEvent : ManifestBaseEvent, IManifestBaseStepFailedEvent
    {
        public FailedToRemovePreRequisitesLogEvent(WorkflowPayload payload) : base(payload)
        {
        }
    }

    /// <summary>
    /// Marked both IsInitialState and IsStopState; it is the only class here with the initial
    /// marker. Progression uses NoOp and leads to ReadyForInstallation, with NotInstalled as the
    /// other outcome. Compensation names NotInstalled in both outcomes, so compensating from here
    /// leaves the status unchanged.
    /// </summary>
    public class NotInstalledState : StateDefinition<InstallationStatus>, IsInitialState, IsStopState
    {
        /// <summary>
        /// Must match the key this object has in StateMap. Each state class sets State to its own
        /// status, which is how a state object reports where it sits.
        /// </summary>
        public override InstallationStatus State { get; } = InstallationStatus.NotInstalled;

        /// <summary>
        /// In every state the first argument is 8. Along the chain the second counts 1 to 8 from
        /// NotInstalled to PreRequisitesOperational, and Installed repeats 8. The fourth falls 8,
        /// 8, 7, 6, 5, 4, 3, 2, 1 over the same nine states. The third and fifth arguments pick
        /// OperationStepsEnum members. Failure states borrow values from nearby chain states:
        /// FailedToDownloadFilesState, for example, takes 3 from InstalledRelatedApps and 6 from
        /// DownloadedFiles.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 1, OperationStepsEnum.PackageNotFound, 8, OperationStepsEnum.PackageNotFound);

        /// <summary>
        /// The arguments are, in order: the direction, the command type, the first outcome's status
        /// and event, the second outcome's status and event, and isPrimary. In forward steps such
        /// as InstalledRelatedAppsState, the first pair is the completed status and the second is
        /// the matching FailedTo status.
        /// </summary>
        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(NoOp),
            InstallationStatus.ReadyForInstallation,
            typeof(ReadyForInstallationEvent),
            InstallationStatus.NotInstalled,
            typeof(NotInstalledEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(NoOp),
            InstallationStatus.NotInstalled,
            typeof(NotInstalledEvent),
            InstallationStatus.NotInstalled,
            typeof(NotInstalledEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// An intermediate state, with no marker interfaces. Progression dispatches InstallRelatedApps.
    /// Compensation dispatches RemoveInstalledApp, which returns to NotInstalled with
    /// NotInstalledEvent or stops in FailedToRemoveApp with FailedToRemoveAppEvent.
    /// </summary>
    public class ReadyForInstallationState : StateDefinition<InstallationStatus>
    {
        public override InstallationStatus State { get; } = InstallationStatus.ReadyForInstallation;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 2, OperationStepsEnum.AcquireLicense, 8,
        OperationStepsEnum.CheckForUpdates);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallRelatedApps),
            InstallationStatus.InstalledRelatedApps,
            typeof(InstalledRelatedAppsEvent),
            InstallationStatus.FailedToInstallRelatedApps,
            typeof(FailedToInstallRelatedAppsEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveInstalledApp),
            InstallationStatus.NotInstalled,
            typeof(NotInstalledEvent),
            InstallationStatus.FailedToRemoveApp,
            typeof(FailedToRemoveAppEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Copies both transitions and the StepInfo of ReadyForInstallationState. From this stop state,
    /// moving forward dispatches InstallRelatedApps, and moving backward dispatches
    /// RemoveInstalledApp again, whose second outcome can land here once more.
    /// </summary>
    public class FailedToRemoveAppState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToRemoveApp;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 2, OperationStepsEnum.AcquireLicense, 8, OperationStepsEnum.CheckForUpdates);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallRelatedApps),
            InstallationStatus.InstalledRelatedApps,
            typeof(InstalledRelatedAppsEvent),
            InstallationStatus.FailedToInstallRelatedApps,
            typeof(FailedToInstallRelatedAppsEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveInstalledApp),
            InstallationStatus.NotInstalled,
            typeof(NotInstalledEvent),
            InstallationStatus.FailedToRemoveApp,
            typeof(FailedToRemoveAppEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Reached on InstallRelatedApps' second outcome. Its values equal those of
    /// ReadyForInstallationState: Progression re-targets the same step, so InstallRelatedApps is
    /// dispatched again, and Compensation goes back through RemoveInstalledApp.
    /// </summary>
    public class FailedToInstallRelatedAppsState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToInstallRelatedApps;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 2, OperationStepsEnum.AcquireLicense, 8, OperationStepsEnum.CheckForUpdates);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallRelatedApps),
            InstallationStatus.InstalledRelatedApps,
            typeof(InstalledRelatedAppsEvent),
            InstallationStatus.FailedToInstallRelatedApps,
            typeof(FailedToInstallRelatedAppsEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveInstalledApp),
            InstallationStatus.NotInstalled,
            typeof(NotInstalledEvent),
            InstallationStatus.FailedToRemoveApp,
            typeof(FailedToRemoveAppEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Traced from here, Progression dispatches DownloadFilesFromManifest. It moves to
    /// DownloadedFiles with DownloadedFilesEvent, or to FailedToDownloadFiles with
    /// FailedToDownloadFilesEvent. Compensation dispatches RemoveRelatedAppsLink and returns to
    /// ReadyForInstallation.
    /// </summary>
    public class InstalledRelatedAppsState : StateDefinition<InstallationStatus>
    {
        public override InstallationStatus State { get; } = InstallationStatus.InstalledRelatedApps;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 3, OperationStepsEnum.ApplyUpdateFiles,
            7, OperationStepsEnum.GetAvailableDisksSpace);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(DownloadFilesFromManifest),
            InstallationStatus.DownloadedFiles,
            typeof(DownloadedFilesEvent),
            InstallationStatus.FailedToDownloadFiles,
            typeof(FailedToDownloadFilesEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveRelatedAppsLink),
            InstallationStatus.ReadyForInstallation,
            typeof(ReadyForInstallationEvent),
            InstallationStatus.FailedToRemoveRelatedAppsLink,
            typeof(FailedToRemoveRelatedAppsLinkEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Its two transitions come from different chain states. Progression matches
    /// ReadyForInstallationState: InstallRelatedApps toward InstalledRelatedApps. Compensation
    /// matches InstalledRelatedAppsState: RemoveRelatedAppsLink toward ReadyForInstallation, or
    /// back here on the second outcome.
    /// </summary>
    public class FailedToRemoveRelatedAppsLinkState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToRemoveRelatedAppsLink;

        /// <summary>
        /// Mixes values from two states: 2 and AcquireLicense as in ReadyForInstallationState, and
        /// 7 and GetAvailableDisksSpace as in InstalledRelatedAppsState.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 2, OperationStepsEnum.AcquireLicense, 7, OperationStepsEnum.GetAvailableDisksSpace);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallRelatedApps),
            InstallationStatus.InstalledRelatedApps,
            typeof(InstalledRelatedAppsEvent),
            InstallationStatus.FailedToInstallRelatedApps,
            typeof(FailedToInstallRelatedAppsEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveRelatedAppsLink),
            InstallationStatus.ReadyForInstallation,
            typeof(ReadyForInstallationEvent),
            InstallationStatus.FailedToRemoveRelatedAppsLink,
            typeof(FailedToRemoveRelatedAppsLinkEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Reached on DownloadFilesFromManifest's second outcome, and Progression dispatches that same
    /// command again. Compensation dispatches RemoveOrphanFiles, which leads back to
    /// InstalledRelatedApps or, on its second outcome, to FailedToRemoveOrphanFiles.
    /// </summary>
    public class FailedToDownloadFilesState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToDownloadFiles;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 3, OperationStepsEnum.ApplyUpdateFiles, 6, OperationStepsEnum.DuplicateManifestFiles);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(DownloadFilesFromManifest),
            InstallationStatus.DownloadedFiles,
            typeof(DownloadedFilesEvent),
            InstallationStatus.FailedToDownloadFiles,
            typeof(FailedToDownloadFilesEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveOrphanFiles),
            InstallationStatus.InstalledRelatedApps,
            typeof(InstalledRelatedAppsEvent),
            InstallationStatus.FailedToRemoveOrphanFiles,
            typeof(FailedToRemoveOrphanFilesEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Has the same transitions and StepInfo as FailedToDownloadFilesState. Both stop states
    /// therefore offer the same two ways out: forward through DownloadFilesFromManifest, or back
    /// through RemoveOrphanFiles.
    /// </summary>
    public class FailedToRemoveOrphanFilesState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToRemoveOrphanFiles;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 3, OperationStepsEnum.ApplyUpdateFiles, 6, OperationStepsEnum.DuplicateManifestFiles);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(DownloadFilesFromManifest),
            InstallationStatus.DownloadedFiles,
            typeof(DownloadedFilesEvent),
            InstallationStatus.FailedToDownloadFiles,
            typeof(FailedToDownloadFilesEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveOrphanFiles),
            InstallationStatus.InstalledRelatedApps,
            typeof(InstalledRelatedAppsEvent),
            InstallationStatus.FailedToRemoveOrphanFiles,
            typeof(FailedToRemoveOrphanFilesEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Progression dispatches CreateNewVersionFolder. Compensation shares RemoveOrphanFiles with
    /// the two download failure states, so undoing a finished download and undoing a failed one run
    /// the same command and return to InstalledRelatedApps.
    /// </summary>
    public class DownloadedFilesState : StateDefinition<InstallationStatus>
    {
        public override InstallationStatus State { get; } = InstallationStatus.DownloadedFiles;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 4, OperationStepsEnum.ApplyChangeOperations, 6, OperationStepsEnum.DuplicateManifestFiles);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(CreateNewVersionFolder),
            InstallationStatus.CreatedVersionFolder,
            typeof(CreatedVersionFolderEvent),
            InstallationStatus.FailedToCreateVersionFolder,
            typeof(FailedToCreateVersionFolderEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveOrphanFiles),
            InstallationStatus.InstalledRelatedApps,
            typeof(InstalledRelatedAppsEvent),
            InstallationStatus.FailedToRemoveOrphanFiles,
            typeof(FailedToRemoveOrphanFilesEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Reached on CreateNewVersionFolder's second outcome, and Progression dispatches it again.
    /// Compensation dispatches RemoveVersionFolder, which leads back to DownloadedFiles or, on its
    /// second outcome, to FailedToRemoveVersionFolder.
    /// </summary>
    public class FailedToCreateVersionFolderState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToCreateVersionFolder;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 4, OperationStepsEnum.ApplyChangeOperations, 5, OperationStepsEnum.InstallSqLite);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(CreateNewVersionFolder),
            InstallationStatus.CreatedVersionFolder,
            typeof(CreatedVersionFolderEvent),
            InstallationStatus.FailedToCreateVersionFolder,
            typeof(FailedToCreateVersionFolderEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveVersionFolder),
            InstallationStatus.DownloadedFiles,
            typeof(DownloadedFilesEvent),
            InstallationStatus.FailedToRemoveVersionFolder,
            typeof(FailedToRemoveVersionFolderEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Has the same StepInfo and transitions as FailedToCreateVersionFolderState, so either
    /// version-folder stop state leaves through CreateNewVersionFolder or RemoveVersionFolder.
    /// </summary>
    public class FailedToRemoveVersionFolderState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToRemoveVersionFolder;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 4, OperationStepsEnum.ApplyChangeOperations, 5, OperationStepsEnum.InstallSqLite);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(CreateNewVersionFolder),
            InstallationStatus.CreatedVersionFolder,
            typeof(CreatedVersionFolderEvent),
            InstallationStatus.FailedToCreateVersionFolder,
            typeof(FailedToCreateVersionFolderEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveVersionFolder),
            InstallationStatus.DownloadedFiles,
            typeof(DownloadedFilesEvent),
            InstallationStatus.FailedToRemoveVersionFolder,
            typeof(FailedToRemoveVersionFolderEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Progression dispatches InstallFonts. Compensation uses RemoveVersionFolder, the same command
    /// the two version-folder failure states compensate with, and ends in DownloadedFiles or
    /// FailedToRemoveVersionFolder.
    /// </summary>
    public class CreatedVersionFolderState : StateDefinition<InstallationStatus>
    {
        public override InstallationStatus State { get; } = InstallationStatus.CreatedVersionFolder;

        /// <summary>
        /// The second and fourth values both equal 5 here, the point where the chain's rising count
        /// and falling count meet.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 5, OperationStepsEnum.ProcessUpdateFilesSize, 5, OperationStepsEnum.InstallSqLite);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallFonts),
            InstallationStatus.FontsInstalled,
            typeof(FontsInstalledEvent),
            InstallationStatus.FailedToInstallFonts,
            typeof(FailedToInstallFontsEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveVersionFolder),
            InstallationStatus.DownloadedFiles,
            typeof(DownloadedFilesEvent),
            InstallationStatus.FailedToRemoveVersionFolder,
            typeof(FailedToRemoveVersionFolderEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Reached on InstallFonts' second outcome, and Progression dispatches InstallFonts again.
    /// Compensation dispatches RemoveFonts back to CreatedVersionFolder, or to FailedToRemoveFonts
    /// on the second outcome.
    /// </summary>
    public class FailedToInstallFontsState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToInstallFonts;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 5, OperationStepsEnum.ProcessUpdateFilesSize, 4, OperationStepsEnum.DownloadRemoteManifestFile);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallFonts),
            InstallationStatus.FontsInstalled,
            typeof(FontsInstalledEvent),
            InstallationStatus.FailedToInstallFonts,
            typeof(FailedToInstallFontsEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveFonts),
            InstallationStatus.CreatedVersionFolder,
            typeof(CreatedVersionFolderEvent),
            InstallationStatus.FailedToRemoveFonts,
            typeof(FailedToRemoveFontsEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Has the same StepInfo and transitions as FailedToInstallFontsState, so both font stop states
    /// leave through InstallFonts or RemoveFonts.
    /// </summary>
    public class FailedToRemoveFontsState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToRemoveFonts;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 5, OperationStepsEnum.ProcessUpdateFilesSize, 4, OperationStepsEnum.DownloadRemoteManifestFile);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallFonts),
            InstallationStatus.FontsInstalled,
            typeof(FontsInstalledEvent),
            InstallationStatus.FailedToInstallFonts,
            typeof(FailedToInstallFontsEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveFonts),
            InstallationStatus.CreatedVersionFolder,
            typeof(CreatedVersionFolderEvent),
            InstallationStatus.FailedToRemoveFonts,
            typeof(FailedToRemoveFontsEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Progression dispatches InstallPreRequisites. Compensation dispatches RemoveFonts, the
    /// command shared with the font failure states, and returns to CreatedVersionFolder.
    /// </summary>
    public class FontsInstalledState : StateDefinition<InstallationStatus>
    {
        public override InstallationStatus State { get; } = InstallationStatus.FontsInstalled;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 6, OperationStepsEnum.PrepareRollback,4, OperationStepsEnum.DownloadRemoteManifestFile);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallPreRequisites),
            InstallationStatus.InstalledPreRequisites,
            typeof(InstalledPreRequisitesEvent),
            InstallationStatus.FailedToInstallPreRequisites,
            typeof(FailedToInstallPreRequisitesEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemoveFonts),
            InstallationStatus.CreatedVersionFolder,
            typeof(CreatedVersionFolderEvent),
            InstallationStatus.FailedToRemoveFonts,
            typeof(FailedToRemoveFontsEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Reached on InstallPreRequisites' second outcome, and Progression dispatches
    /// InstallPreRequisites again. Compensation dispatches RemovePreRequisitesLog back to
    /// FontsInstalled, or to FailedToRemovePreRequisitesLog on the second outcome.
    /// </summary>
    public class FailedToInstallPreRequisitesState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToInstallPreRequisites;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 6, OperationStepsEnum.PrepareRollback,
            3, OperationStepsEnum.SystemConfigurationBackup);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallPreRequisites),
            InstallationStatus.InstalledPreRequisites,
            typeof(InstalledPreRequisitesEvent),
            InstallationStatus.FailedToInstallPreRequisites,
            typeof(FailedToInstallPreRequisitesEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemovePreRequisitesLog),
            InstallationStatus.FontsInstalled,
            typeof(FontsInstalledEvent),
            InstallationStatus.FailedToRemovePreRequisitesLog,
            typeof(FailedToRemovePreRequisitesLogEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Leaves forward through InstallPreRequisites and backward through RemovePreRequisitesLog.
    /// These are the same commands as in FailedToInstallPreRequisitesState, with the same StepInfo.
    /// </summary>
    public class FailedToRemovePreRequisitesLogState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToRemovePreRequisitesLog;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 6, OperationStepsEnum.PrepareRollback, 3, OperationStepsEnum.SystemConfigurationBackup);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(InstallPreRequisites),
            InstallationStatus.InstalledPreRequisites,
            typeof(InstalledPreRequisitesEvent),
            InstallationStatus.FailedToInstallPreRequisites,
            typeof(FailedToInstallPreRequisitesEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemovePreRequisitesLog),
            InstallationStatus.FontsInstalled,
            typeof(FontsInstalledEvent),
            InstallationStatus.FailedToRemovePreRequisitesLog,
            typeof(FailedToRemovePreRequisitesLogEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Progression dispatches CheckRestartRequirement. Its first outcome goes to
    /// PreRequisitesOperational; its second goes to PreRequisitesRequireRestart, a stop state
    /// carrying the failure marker. Compensation reuses RemovePreRequisitesLog back to
    /// FontsInstalled, as the pre-requisite failure states do.
    /// </summary>
    public class InstalledPreRequisitesState : StateDefinition<InstallationStatus>
    {
        public override InstallationStatus State { get; } = InstallationStatus.InstalledPreRequisites;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 7, OperationStepsEnum.CheckRestartRequired, 3, OperationStepsEnum.SystemConfigurationBackup);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(CheckRestartRequirement),
            InstallationStatus.PreRequisitesOperational,
            typeof(PreRequisitesOperationalEvent),
            InstallationStatus.PreRequisitesRequireRestart,
            typeof(PreRequisitesRequireRestartEvent),
            isPrimary: false
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemovePreRequisitesLog),
            InstallationStatus.FontsInstalled,
            typeof(FontsInstalledEvent),
            InstallationStatus.FailedToRemovePreRequisitesLog,
            typeof(FailedToRemovePreRequisitesLogEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Copies InstalledPreRequisitesState's StepInfo and both transitions, so progressing again
    /// re-dispatches CheckRestartRequirement. It also carries the fail and stop markers while
    /// offering those same two exits.
    /// </summary>
    public class PreRequisitesRequireRestartState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.PreRequisitesRequireRestart;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 7, OperationStepsEnum.CheckRestartRequired, 3, OperationStepsEnum.SystemConfigurationBackup);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(CheckRestartRequirement),
            InstallationStatus.PreRequisitesOperational,
            typeof(PreRequisitesOperationalEvent),
            InstallationStatus.PreRequisitesRequireRestart,
            typeof(PreRequisitesRequireRestartEvent),
            isPrimary: false
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(RemovePreRequisitesLog),
            InstallationStatus.FontsInstalled,
            typeof(FontsInstalledEvent),
            InstallationStatus.FailedToRemovePreRequisitesLog,
            typeof(FailedToRemovePreRequisitesLogEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// Last step before Installed: Progression dispatches ApplyRetentionPolicy. Compensation uses
    /// the NoOp command type rather than a Remove command and names InstalledPreRequisites as its
    /// first outcome.
    /// </summary>
    public class PreRequisitesOperationalState : StateDefinition<InstallationStatus>
    {
        public override InstallationStatus State { get; } = InstallationStatus.PreRequisitesOperational;

        /// <summary>
        /// The fourth value is 2 here and 1 in InstalledState, the end of the countdown that starts
        /// at 8 in NotInstalledState.
        /// </summary>
        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 8, OperationStepsEnum.Restart, 2, OperationStepsEnum.PackageNotFound);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(ApplyRetentionPolicy),
            InstallationStatus.Installed,
            typeof(InstalledEvent),
            InstallationStatus.FailedToApplyRetentionPolicy,
            typeof(FailedToApplyRetentionPolicyEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(NoOp),
            InstallationStatus.InstalledPreRequisites,
            typeof(InstalledPreRequisitesEvent),
            InstallationStatus.FailedToApplyRetentionPolicy,
            typeof(FailedToApplyRetentionPolicyEvent),
            isPrimary: true
        );
    }

    /// <summary>
    /// Reached on ApplyRetentionPolicy's second outcome, and Progression dispatches
    /// ApplyRetentionPolicy again toward Installed. Compensation, like
    /// PreRequisitesOperationalState's, uses NoOp and names InstalledPreRequisites as its first
    /// outcome.
    /// </summary>
    public class FailedToApplyRetentionPolicyState : StateDefinition<InstallationStatus>, IsFailState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.FailedToApplyRetentionPolicy;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 8, OperationStepsEnum.Restart, 2, OperationStepsEnum.PackageNotFound);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(ApplyRetentionPolicy),
            InstallationStatus.Installed,
            typeof(InstalledEvent),
            InstallationStatus.FailedToApplyRetentionPolicy,
            typeof(FailedToApplyRetentionPolicyEvent),
            isPrimary: true
        );

        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(NoOp),
            InstallationStatus.InstalledPreRequisites,
            typeof(InstalledPreRequisitesEvent),
            InstallationStatus.FailedToRemovePreRequisitesLog,
            typeof(FailedToRemovePreRequisitesLogEvent),
            isPrimary: false
        );
    }

    /// <summary>
    /// End of the chain, marked IsFinalState and IsStopState. Progression uses NoOp and names
    /// Installed in both outcomes, so moving forward changes nothing. Compensation steps back to
    /// PreRequisitesOperational, which starts the backward walk: to InstalledPreRequisites by NoOp,
    /// then FontsInstalled by RemovePreRequisitesLog, CreatedVersionFolder by RemoveFonts,
    /// DownloadedFiles by RemoveVersionFolder, InstalledRelatedApps by RemoveOrphanFiles,
    /// ReadyForInstallation by RemoveRelatedAppsLink, and NotInstalled by RemoveInstalledApp.
    /// </summary>
    public class InstalledState : StateDefinition<InstallationStatus>, IsFinalState, IsStopState
    {
        public override InstallationStatus State { get; } = InstallationStatus.Installed;

        public override TransitionStepInfo StepInfo { get; } = new TransitionStepInfo(8, 8, OperationStepsEnum.PackageNotFound,
            1, OperationStepsEnum.PackageNotFound);

        protected override Transition<InstallationStatus> Progression { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Progression,
            typeof(NoOp),
            InstallationStatus.Installed,
            typeof(InstalledEvent),
            InstallationStatus.Installed,
            typeof(InstalledEvent),
            isPrimary: false
        );

        /// <summary>
        /// Both outcomes name PreRequisitesOperational with its event, so this first backward step
        /// reaches the same status either way.
        /// </summary>
        protected override Transition<InstallationStatus> Compensation { get; } = new Transition<InstallationStatus>(
            TransitionDirection.Compensation,
            typeof(NoOp),
            InstallationStatus.PreRequisitesOperational,
            typeof(PreRequisitesOperationalEvent),
            InstallationStatus.PreRequisitesOperational,
            typeof(PreRequisitesOperationalEvent),
            isPrimary: false
        );
    }
}
