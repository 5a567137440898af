/*
 * Progress states and the per-operation report kept in the operations history. A new report starts
 * under the shared RequestingId placeholder, with an empty RelatedApps sequence rather than null.
 */
using System.Collections.Generic;
using InTouch.DTO;
using InTouch.IPC.DTOs.OperationEvents;

namespace InTouch.App.Flow.Operations.Streams;

public enum OperationStatus
{
    Requesting,
    Started,
    OnGoing,
    Finished
}

public class OperationReport
{
    public static string RequestingId => "Requesting";

    public string Name { get; set; }
    public OperationStepsEnum Step { get; set; }
    /// <summary>
    /// Until a real operation id is assigned, every new report shares the RequestingId value. The
    /// handler uses that value to find and replace the placeholder.
    /// </summary>
    public string Id { get; set; } = RequestingId;
    public OperationStatus Status { get; set; }
    public double Percentage { get; set; }
    public OperationExitCodeEnum? ExitCode { get; set; }
    public OperationContext Context { get; set; }
    public string Channel { get; set; }
    public string Version { get; set; }
    public string CommercialVersion { get; set; }
    public IEnumerable<string> RelatedApps { get; set; } = new string[] {};
    public bool Canceling { get; set; }
}
