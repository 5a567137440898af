/*
 * Contract for an application's firewall rules. It can erase an app's rules, or create the given
 * manifest rules for an app name and version; the registry holds it as a singleton.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.Workflows.Services.Firewall
{
    public interface IFirewallRuleManager
    {
        Task EraseFirewallRulesByAppAsync(string app, CancellationToken cancellationToken);

        Task CreateFirewallRulesByAppAsync(
            string appName,
            string version,
            List<FirewallRule> firewallRules,
            CancellationToken cancellationToken);
    }
}
