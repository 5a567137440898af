// Stand-in for the WindowsFirewallHelper package (not served by NuGet here): the Windows firewall
// and its rules. This machine has no Windows firewall, so the rule list starts empty; rules added
// through it are kept in memory and can be removed again.
namespace WindowsFirewallHelper;

public interface IFirewallRule
{
    string Name { get; }
}

public interface IFirewall
{
    ICollection<IFirewallRule> Rules { get; }
}

public static class FirewallManager
{
    public static IFirewall Instance { get; } = new LocalFirewall();

    private sealed class LocalFirewall : IFirewall
    {
        public ICollection<IFirewallRule> Rules { get; } = new List<IFirewallRule>();
    }
}
