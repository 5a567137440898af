/*
 * Command that carries a manifest; a state machine runs it through ExecuteTransitionCommand.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;

namespace InTouch.Workflows.StateMachine
{
    public interface IManifestCommand : ICommand
    {
        Manifest Manifest { get; }
    }
}
