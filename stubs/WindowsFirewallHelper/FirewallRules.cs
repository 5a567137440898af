// Stand-in for the WindowsFirewallHelper package (not served by NuGet here): the rule kinds the
// InTouch workflows create (port rules and application rules) with the settings they give them.
// The rules are plain objects kept in the stand-in's in-memory rule list once added.
namespace WindowsFirewallHelper;

public enum FirewallDirection
{
    Inbound,
    Outbound
}

[Flags]
public enum FirewallProfiles
{
    Domain = 1,
    Private = 2,
    Public = 4
}

public enum FirewallProtocol
{
    Any,
    HOPOPT,
    ICMPv4,
    IGMP,
    TCP,
    UDP,
    IPv6,
    IPv6Route,
    IPv6Frag,
    GRE,
    ICMPv6,
    IPv6NoNxt,
    IPv6Opts,
    VRRP,
    PGM,
    L2TP
}

public enum FirewallAction
{
    Block,
    Allow
}

public enum FirewallPortType
{
    All,
    Specific
}

public interface IRule : IFirewallRule
{
    FirewallProfiles Profiles { get; }
    FirewallAction Action { get; }
    FirewallProtocol Protocol { get; }
    string ApplicationName { get; }
    FirewallDirection Direction { get; set; }
    FirewallPortType LocalPortType { get; set; }
    ushort[] LocalPorts { get; set; }
    ushort[] RemotePorts { get; set; }
    bool IsEnable { get; set; }
}

public static class FirewallRuleFactory
{
    /// <summary>
    /// A rule for a port, whatever program listens on it; not yet in the firewall's list.
    /// </summary>
    public static IRule CreatePortRule(this IFirewall firewall, FirewallProfiles profiles, string name,
        FirewallAction action, ushort port, FirewallProtocol protocol) =>
        new Rule(name, profiles, action, protocol, null) { LocalPortType = FirewallPortType.Specific, LocalPorts = new[] { port } };

    /// <summary>
    /// A rule for one program; not yet in the firewall's list.
    /// </summary>
    public static IRule CreateApplicationRule(this IFirewall firewall, FirewallProfiles profiles, string name,
        FirewallAction action, string filename, FirewallProtocol protocol) =>
        new Rule(name, profiles, action, protocol, filename);

    private sealed class Rule(string name, FirewallProfiles profiles, FirewallAction action, FirewallProtocol protocol, string applicationName) : IRule
    {
        public string Name { get; } = name;
        public FirewallProfiles Profiles { get; } = profiles;
        public FirewallAction Action { get; } = action;
        public FirewallProtocol Protocol { get; } = protocol;
        public string ApplicationName { get; } = applicationName;
        public FirewallDirection Direction { get; set; }
        public FirewallPortType LocalPortType { get; set; } = FirewallPortType.All;
        public ushort[] LocalPorts { get; set; } = Array.Empty<ushort>();
        public ushort[] RemotePorts { get; set; } = Array.Empty<ushort>();
        public bool IsEnable { get; set; }
    }
}
