/*
 * Removes Windows Firewall rules whose names belong to the given application names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WindowsFirewallHelper;

namespace InTouch.Uninstall.Lib.Services
{
	internal static class FirewallRulesManager
	{
		public static Regex ApplicationRegex(string app)
		{
			// For example, "Viewer" matches "Viewer (TCP-In)" but not "Viewer2 (TCP-In)"; the name
			// is escaped so its characters match literally.
			return new Regex($@"^{Regex.Escape(app)} \((.*)\)$");
		}


		internal static bool DeleteAllRules(IEnumerable<string> apps)
		{
			try
			{
				var appsRegexs = apps.Select(ApplicationRegex);

				return FirewallManager
				      .Instance
				      .Rules
				      .Where(rule => appsRegexs.Any(appsRegex => appsRegex.IsMatch(rule.Name)))
				      .ToList()
				      .Select(rule => FirewallManager.Instance.Rules.Remove(rule))
				      .All(deleted => deleted);
			}
			catch
			{
				return false;
			}
		}
	}
}
