using System.Text.RegularExpressions;

namespace InTouch.DataServicesClient.DTOs.Manifests;

/// <summary>
/// The name a manifest's firewall rule gets in the Windows firewall: "app (rule)", so the rules of
/// one app can be found again (as the uninstaller finds them).
/// </summary>
public static class FirewallRuleNames
{
    extension(FirewallRule rule)
    {
        public string FullName(string app) => $"{app} ({rule.Name})";

        public static Regex ApplicationRegex(string app) => new($@"^{Regex.Escape(app)} \((.*)\)$");
    }
}
