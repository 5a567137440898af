/*
 * Declares the workflow events, each a thin ManifestBaseEvent around one WorkflowPayload. Marker
 * interfaces sort them: IStagingPassedEvent and IStagingFailedEvent for staging steps,
 * IUnstagingPassedEvent and IUnstagingFailedEvent for unstaging, and IManifestBaseStepFailedEvent
 * for the prerequisite restart case. The start, success and healing events carry no marker and are
 * matched by their concrete type.
 */
namespace InTouch.Workflows.MediatR.Events.Generated;

public class OperationStartedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

public class OperationSuccessEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

/// <summary>
/// The operations reporter names Events.OperationFailedEvent explicitly, which is a different type
/// from this one.
/// </summary>
public class OperationFailedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

/// <summary>
/// The only event here marked IManifestBaseStepFailedEvent.
/// </summary>
public class PreRequisitesRequireRestartEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IManifestBaseStepFailedEvent;

public class PrerequisitesUntouched(WorkflowPayload payload) : ManifestBaseEvent(payload);

public class StagingStartedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingPassedEvent;

public class SoftLinkedVersionFolderEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingPassedEvent;

/// <summary>
/// This and the other IStagingFailedEvent types (shortcut, registry and Windows service failures)
/// match the staging failures listener, which sends a rollback for them.
/// </summary>
public class LinkedToVersionFolderFailEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingFailedEvent;

public class ShortcutsCreatedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingPassedEvent;

public class CreateShortcutsFailEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingFailedEvent;

public class RegistryUpdatedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingPassedEvent;

public class RegistryUpdateFailEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingFailedEvent;

public class FailedStartingWindowsServiceEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingFailedEvent;

public class AppStagedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload), IStagingPassedEvent;

public class UnstagingStarted(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingPassedEvent;

public class WindowsServiceRemoved(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingPassedEvent;

/// <summary>
/// Unstaging failures carry IUnstagingFailedEvent, not IStagingFailedEvent, so they do not match
/// the staging rollback handler.
/// </summary>
public class WindowsServiceRemovalFailed(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingFailedEvent;

public class RegistryCleaned(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingPassedEvent;

public class CleaningRegistryFailed(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingFailedEvent;

public class VersionUnlinked(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingPassedEvent;

public class VersionUnlinkingFailed(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingFailedEvent;

public class ShortcutRemovalFailed(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingFailedEvent;

public class AppUnstaged(WorkflowPayload payload) : ManifestBaseEvent(payload), IUnstagingPassedEvent;

/// <summary>
/// The three healing events are consumed by the healing listener, which reads their payload to
/// decide whether to restart automatic updates.
/// </summary>
public class HealingStartedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

public class HealingSuccessEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);

public class HealingFailedEvent(WorkflowPayload payload) : ManifestBaseEvent(payload);
