/*
 * Lets the install workflow continue only when the healing repository says installation can resume
 * from prerequisite installation for this name, full version and operation type. Otherwise it
 * throws RestartRequiredException to stop the step.
 */
using InTouch.MediatR.Definitions;
using InTouch.Sqlite.Extensions;
using InTouch.Sqlite.Repositories.Healing;
using InTouch.Workflows.Exceptions;
using InTouch.Workflows.StateMachine.Generated;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class CheckRestartRequirementCommandHandler : TestableAsyncRequestHandler<InstallationStates.CheckRestartRequirement>
{
    private readonly IHealingRepository _healingRepository;

    public CheckRestartRequirementCommandHandler(IHealingRepository healingRepository)
    {
        _healingRepository = healingRepository;
    }

    protected override Task Handle(InstallationStates.CheckRestartRequirement notification, CancellationToken cancellationToken)
    {
        // The workflow context is converted to the repository's operation type so that the lookup
        // matches how healing records are keyed.
        if (_healingRepository.CanResumeFromPreRequisiteInstallation(
                notification.Payload.Manifest.Name, 
                notification.Payload.Manifest.FullVersionName,
                notification.Payload.Context.ConvertToOperationType()))
        {
            return Task.CompletedTask;
        }

        // The exception is thrown directly from this non-async method rather than returned in a
        // faulted task, so callers see it at the call itself.
        throw new RestartRequiredException($"Failed to resume installation, system restart required (Name {notification.Payload.Manifest.Name} on version {notification.Payload.Manifest.FullVersionName})");
    }
}
