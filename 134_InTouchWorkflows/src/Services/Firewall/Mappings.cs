using System.Collections.Generic;
using InTouch.DataServicesClient.DTOs.Manifests;
using WindowsFirewallHelper;
using Direction = InTouch.DataServicesV2.Api.Contracts.V1.Firewall.FirewallRuleDirectionType;
using Profile = InTouch.DataServicesV2.Api.Contracts.V1.Firewall.FirewallRuleProfileType;
using Protocol = InTouch.DataServicesV2.Api.Contracts.V1.Firewall.FirewallRuleProtocolType;

namespace InTouch.Workflows.Services.Firewall;

/// <summary>
/// Maps manifest firewall settings to firewall library values
/// </summary>
internal class Mappings
{
    /// <summary>
    /// Directions mapping
    /// </summary>    
    public static IDictionary<Direction, FirewallDirection> Directions => new Dictionary<Direction, FirewallDirection>
    {
        [Direction.Inbound] = FirewallDirection.Inbound,
        [Direction.Outbound] = FirewallDirection.Outbound
    };

    /// <summary>
    /// Profiles mapping
    /// </summary>
    public static System.Func<Profile, FirewallProfiles> Profiles => (profile) => (FirewallProfiles)profile;

    /// <summary>
    /// Protocols mapping
    /// </summary>
    public static IDictionary<Protocol, FirewallProtocol> Protocols => new Dictionary<Protocol, FirewallProtocol>
    {
        [Protocol.Any] = FirewallProtocol.Any,
        [Protocol.VRRP] = FirewallProtocol.VRRP,
        [Protocol.TCP] = FirewallProtocol.TCP,
        [Protocol.PGM] = FirewallProtocol.PGM,
        [Protocol.L2TP] = FirewallProtocol.L2TP,
        [Protocol.IPv6Route] = FirewallProtocol.IPv6Route,
        [Protocol.IPv6Opts] = FirewallProtocol.IPv6Opts,
        [Protocol.IPv6NoNxt] = FirewallProtocol.IPv6NoNxt,
        [Protocol.IPv6Frag] = FirewallProtocol.IPv6Frag,
        [Protocol.IPv6] = FirewallProtocol.IPv6,
        [Protocol.IGMP] = FirewallProtocol.IGMP,
        [Protocol.ICMPv6] = FirewallProtocol.ICMPv6,
        [Protocol.ICMPv4] = FirewallProtocol.ICMPv4,
        [Protocol.HOPOPT] = FirewallProtocol.HOPOPT,
        [Protocol.GRE] = FirewallProtocol.GRE,
        [Protocol.UDP] = FirewallProtocol.UDP,
    };
}
