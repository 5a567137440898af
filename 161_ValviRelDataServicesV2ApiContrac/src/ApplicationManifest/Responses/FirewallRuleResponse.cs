/*
 * Firewall rule as it appears in a manifest. Unlike FirewallRuleRequest it has no default values,
 * so an unset enum property holds 0, which no member of the three enums names.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

using Firewall;

public class FirewallRuleResponse
{
    public string Name { get; set; }
    public string File { get; set; }
    public int Port { get; set; }
    public FirewallRuleDirectionType Direction { get; set; }
    public FirewallRuleProfileType Profile { get; set; }
    public FirewallRuleProtocolType Protocol { get; set; }
}
