/*
 * Asks the firewall rule manager to erase the rules stored under the app's manifest name. It
 * passes the handler's cancellation token through so the erase can be stopped.
 */
using InTouch.MediatR.Definitions;
using InTouch.Workflows.Services.Firewall;
using static InTouch.Workflows.StateMachine.Generated.StagingStates;

namespace InTouch.Workflows.MediatR.CommandHandlers.Uninstall;

public class RemoveFirewallRulesCommandHandler : TestableAsyncRequestHandler<RemoveFirewallRules>
{
    private readonly IFirewallRuleManager _firewallRuleManager;

    public RemoveFirewallRulesCommandHandler(IFirewallRuleManager firewallRuleManager)
    {
        _firewallRuleManager = firewallRuleManager;
    }

    protected override async Task Handle(RemoveFirewallRules request, CancellationToken cancellationToken)
    {
        await _firewallRuleManager.EraseFirewallRulesByAppAsync(request.Manifest.Name, cancellationToken);
    }
}
