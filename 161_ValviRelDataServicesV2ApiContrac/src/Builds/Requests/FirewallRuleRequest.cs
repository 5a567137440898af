/*
 * Firewall rule sent with a build. Initializers give every field except Name a default, so an
 * omitted field arrives as file "Undefined", port 8000, inbound direction, all profiles and any
 * protocol.
 */
using InTouch.DataServicesV2.Api.Contracts.V1.Firewall;

namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class FirewallRuleRequest
{
    public string Name { get; set; }
    public string File { get; set; } = @"Undefined";
    public int Port { get; set; } = 8000;
    public FirewallRuleDirectionType Direction { get; set; } = FirewallRuleDirectionType.Inbound;
    /// <summary>
    /// The flags combine as 1|2|4, giving 7, which is every defined profile.
    /// </summary>
    public FirewallRuleProfileType Profile { get; set; } = FirewallRuleProfileType.Domain | FirewallRuleProfileType.Private | FirewallRuleProfileType.Public;
    public FirewallRuleProtocolType Protocol { get; set; } = FirewallRuleProtocolType.Any;
}
