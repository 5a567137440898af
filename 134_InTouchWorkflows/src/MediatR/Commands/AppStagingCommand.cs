/*
 * Defines the command that carries an app workflow request: every constructor chain ends in the
 * payload constructor, which stores one WorkflowPayload as the command's only state. The shorter
 * overloads fill in defaults as they forward: an empty cache string, false for
 * skipPrerequisitesExecution, false for canExecuteWhileSystemIsHealing and, in the shortest base
 * overload, false for checkLatestRelated. InstallCommand only adds public overloads that feed the
 * same chain.
 */
namespace InTouch.Workflows.MediatR.Commands;

using DataServicesClient.DTOs.Manifests;
using IPC.DTOs.OperationEvents;
using InTouch.MediatR.Definitions;
using DTO;

public class InstallCommand : AppWorkflowCommand
{
    public InstallCommand(Manifest manifest, OperationContext context, Guid parentId, bool skipPrerequisitesExecution, string cache, CancellationTokenSource parentCancellation, bool checkLatestRelated = false, bool canExecuteWhileSystemIsHealing = false)
        : base(manifest, context, parentId, skipPrerequisitesExecution, cache, parentCancellation, checkLatestRelated, canExecuteWhileSystemIsHealing) { }
    
    /// <summary>
    /// Passes an empty cache string to the overload below, which sets skipPrerequisitesExecution to
    /// false and leaves canExecuteWhileSystemIsHealing at its default of false.
    /// </summary>
    public InstallCommand(Manifest manifest, OperationContext context, Guid parentId, CancellationTokenSource parentCancellation, bool checkLatestRelated)
        : this(manifest, context, parentId, "", parentCancellation, checkLatestRelated) { }

    public InstallCommand(Manifest manifest, OperationContext context, Guid parentId, string cache, CancellationTokenSource parentCancellation, bool checkLatestRelated, bool canExecuteWhileSystemIsHealing)
        : this(manifest, context, parentId, false, cache, parentCancellation, checkLatestRelated, canExecuteWhileSystemIsHealing) { }

    public InstallCommand(Manifest manifest, OperationContext context, Guid parentId, string cache, CancellationTokenSource parentCancellation, bool checkLatestRelated)
        : this(manifest, context, parentId, false, cache, parentCancellation, checkLatestRelated) { }
}

/// <summary>
/// App-related command base. 
/// </summary>
public class AppWorkflowCommand : ICommand<OperationResult>
{
    protected AppWorkflowCommand(Manifest manifest, OperationContext context, Guid parentId, CancellationTokenSource parentCancellation)
        : this(manifest, context, parentId, parentCancellation, checkLatestRelated: false) { }

    protected AppWorkflowCommand(Manifest manifest, OperationContext context, Guid parentId, CancellationTokenSource parentCancellation, bool checkLatestRelated)
        : this(manifest, context, parentId, "", parentCancellation, checkLatestRelated) { }

    protected AppWorkflowCommand(Manifest manifest, OperationContext context, Guid parentId, string cache, CancellationTokenSource parentCancellation, bool checkLatestRelated)
        : this(manifest, context, parentId, false, cache, parentCancellation, checkLatestRelated, false) { }

    protected AppWorkflowCommand(Manifest manifest, OperationContext context, Guid parentId, bool skipPrerequisitesExecution, string cache, CancellationTokenSource parentCancellation, bool checkLatestRelated, bool canExecuteWhileSystemIsHealing)
        : this(new WorkflowPayload(manifest, context, parentId, skipPrerequisitesExecution, cache, parentCancellation, checkLatestRelated, false, canExecuteWhileSystemIsHealing)) { }

    /// <summary>
    /// Stores the payload as given, with no null check, so handlers reading Payload get exactly
    /// this instance.
    /// </summary>
    protected AppWorkflowCommand(WorkflowPayload payload)
    {
        Payload = payload;
    }

    /// <summary>
    /// Read-only after construction; it is the only data a handler gets from the command.
    /// </summary>
    public WorkflowPayload Payload { get; }
}
