/*
 * Builds the payload for a healing run: a fixed-name manifest, the Restore context, a new
 * cancellation source of its own and no resume support. StateMachineFactory creates one for each
 * healing machine.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DTO;
using InTouch.Workflows.MediatR;

namespace InTouch.Workflows.StateMachine;

public class HealPayload : WorkflowPayload
{
    public HealPayload(Guid guid)
        : base(manifest: new HealManifest(guid),
            context: OperationContext.Restore,
            guid: guid,
            cancellation: new CancellationTokenSource(),
            isSupportingResume: false)
    { }
}

public class HealManifest : Manifest
{
    public HealManifest(Guid guid)
    {
        Name = "Healing Engine";
    }

    public override string LogDescription => Name;
}
