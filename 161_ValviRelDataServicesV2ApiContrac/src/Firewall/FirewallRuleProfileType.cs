/*
 * Bit flags 1, 2 and 4, so profiles combine; Domain and Public together make 5.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Firewall;

using System;

[Flags]
public enum FirewallRuleProfileType
{
    Domain = 1,
    Private = 2,
    Public = 4,
}
