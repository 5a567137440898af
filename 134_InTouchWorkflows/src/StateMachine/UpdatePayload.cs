/*
 * Builds the payload for an auto-update run: a fixed-name manifest, the AutoUpdate context and
 * resume support. The cancellation source comes from the caller, so the caller and the run share
 * it.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.Workflows.MediatR;

namespace InTouch.Workflows.StateMachine;

public class UpdatePayload : WorkflowPayload
{
    public UpdatePayload(Guid guid, CancellationTokenSource cancellation)
        : base(manifest: new UpdateManifest(guid),
            context: OperationContext.AutoUpdate,
            guid: guid,
            cancellation: cancellation,
            isSupportingResume:true)
    { }
}

public class UpdateManifest : Manifest
{
    public UpdateManifest(Guid guid)
    {
        Name = "Auto Updates Engine";
    }
    
    public override string LogDescription => Name;
}
