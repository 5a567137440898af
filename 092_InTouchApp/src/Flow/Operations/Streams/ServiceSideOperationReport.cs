/*
 * Mutable record of one service-side operation, filled field by field by the started, progress and
 * completed triggers. Defaults keep a fresh report free of null collections.
 */
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;
using System.Collections.Generic;

namespace InTouch.App.Flow.Operations.Streams;

public class ServiceSideOperationReport
{
    /// <summary>
    /// A new report carries this id until a trigger overwrites it with the operation's own id.
    /// </summary>
    public static string RequestingId => "Requesting";

    public string Id { get; set; } = RequestingId;

    public string Name { get; set; }

    public OperationStepsEnum Step { get; set; }

    public ServiceSideOperationStatus Status { get; set; }

    /// <summary>
    /// Holds a fraction from 0 to 1 as set by the triggers, not a value out of 100.
    /// </summary>
    public double Percentage { get; set; }

    /// <summary>
    /// Nullable because only the completed trigger sets an exit code.
    /// </summary>
    public OperationExitCodeEnum? ExitCode { get; set; }

    public OperationContext Context { get; set; }

    public string Channel { get; set; }

    public string Version { get; set; }

    public string CommercialVersion { get; set; }

    public bool Canceling { get; set; }

    public IEnumerable<string> RelatedApps { get; set; } = [];

    public IReadOnlyCollection<string> ErrorParameters { get; set; } = new List<string>();
}
