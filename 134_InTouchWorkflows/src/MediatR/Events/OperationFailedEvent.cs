/*
 * Event for a failed operation: it adds an exit code and optional error parameters to the workflow
 * payload from the manifest base event.
 */
using System.Collections.Generic;
using InTouch.DTO;

namespace InTouch.Workflows.MediatR.Events;

public class OperationFailedEvent : ManifestBaseEvent
{
    public OperationExitCodeEnum ExitCode { get; }
    public IReadOnlyCollection<string> ErrorParameters { get; }

    public OperationFailedEvent(WorkflowPayload payload, OperationExitCodeEnum exitCode, IReadOnlyCollection<string> errorParameters = null) : base(payload)
    {
        ExitCode = exitCode;
        // This stays null when the caller passes no error parameters, so readers must check for
        // null and not only for an empty collection.
        ErrorParameters = errorParameters;
    }
}
