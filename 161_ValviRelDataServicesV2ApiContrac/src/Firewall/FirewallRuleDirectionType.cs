/*
 * Traffic direction with values 1 and 2; 0, the default for an unset field, names no member.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Firewall;

public enum FirewallRuleDirectionType
{
    Inbound = 1,
    Outbound = 2
}
