/*
 * Creates the firewall rules listed in the manifest for this application version. A null or empty
 * rule list ends the step without calling the firewall manager.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Firewall;
using InTouch.Workflows.StateMachine.Generated;

namespace InTouch.Workflows.MediatR.CommandHandlers.Staging;

public class UpdateFirewallRulesCommandHandler 
    : TestableAsyncRequestHandler<StagingStates.UpdateFirewallRules>
{
    private readonly IFirewallRuleManager _firewallRuleManager;

    protected override async Task Handle(
        StagingStates.UpdateFirewallRules request, 
        CancellationToken cancellationToken)
    {
        if (request.Manifest.FirewallRules == null || !request.Manifest.FirewallRules.Any())
        {
            return; // nothing to set
        }
        
        // The rules are copied into a list before the call, and the handler's cancellation token
        // is forwarded to the manager.
        await _firewallRuleManager.CreateFirewallRulesByAppAsync(
            request.Manifest.Name,
            request.Manifest.FullVersionName,
            request.Manifest.FirewallRules.ToList(),
            cancellationToken);
    }

    public UpdateFirewallRulesCommandHandler(IFirewallRuleManager firewallRuleManager)
    {
        _firewallRuleManager = firewallRuleManager;
    }
}
