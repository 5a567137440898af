/*
 * One firewall rule in a manifest: its name, file and port, with direction, profile and protocol
 * given as data-services contract enums.
 */
using InTouch.DataServicesV2.Api.Contracts.V1.Firewall;

namespace InTouch.DataServicesClient.DTOs.Manifests;

public class FirewallRule
{
    public string Name { get; set; }
    public string File { get; set; }
    public int Port { get; set; }
    public FirewallRuleDirectionType Direction { get; set; }
    public FirewallRuleProfileType Profile { get; set; }
    public FirewallRuleProtocolType Protocol { get; set; }

}
