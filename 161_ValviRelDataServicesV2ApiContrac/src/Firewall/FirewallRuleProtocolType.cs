/*
 * Protocol choices with explicit values running down from UDP = 16 to Any = 1. Because the values
 * are explicit, reordering the lines leaves them unchanged. 0 names no member.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Firewall;

public enum FirewallRuleProtocolType
{
    UDP = 16,
    GRE = 15,
    HOPOPT = 14,
    ICMPv4 = 13,
    ICMPv6 = 12,
    IGMP = 11,
    IPv6 = 10,
    IPv6Frag = 9,
    IPv6NoNxt = 8,
    IPv6Opts = 7,
    IPv6Route = 6,
    L2TP = 5,
    PGM = 4,
    TCP = 3,
    VRRP = 2,
    Any = 1,
}
