/*
 * Checks that creating an app's firewall rules a second time, for a newer version, leaves a single
 * rule for that app in the in-memory firewall rather than adding a duplicate.
 */
using InTouch.DataServicesClient.DTOs.Manifests;
using InTouch.DataServicesV2.Api.Contracts.V1.Firewall;
using InTouch.Workflows.Services.Firewall;
using WindowsFirewallHelper;

namespace InTouch.Service.Tests;

/// <summary>
/// The workflows' firewall step (the manager the workflows register), on the in-memory firewall
/// stand-in.
/// </summary>
public class FirewallRuleManagerTests
{
    [Fact]
    public async Task Creating_the_rules_of_an_app_again_replaces_its_old_rules()
    {
        // Finds the concrete manager by its full type name in the interface's assembly and builds
        // it with a logger and a null second argument.
        var type = typeof(IFirewallRuleManager).Assembly.GetType("InTouch.Workflows.Services.Firewall.FirewallRuleManager");
        var manager = (IFirewallRuleManager)Activator.CreateInstance(type, Velnonor.Logging.Log.For("InTouch.Service.Tests"), null);
        var rules = new List<FirewallRule> { new() { Name = "api", File = "*", Port = 18801, Direction = FirewallRuleDirectionType.Inbound, Protocol = FirewallRuleProtocolType.TCP } };

        await manager.CreateFirewallRulesByAppAsync("FirewallDemo", "1.0.0", rules, CancellationToken.None);
        await manager.CreateFirewallRulesByAppAsync("FirewallDemo", "1.1.0", rules, CancellationToken.None);

        // The rule's name combines the app name and the rule's own name.
        Assert.Single(FirewallManager.Instance.Rules, rule => rule.Name == "FirewallDemo (api)");
    }
}
