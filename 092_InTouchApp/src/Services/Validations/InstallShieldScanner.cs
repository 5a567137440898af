/*
 * For each app key in a table, checks whether any of that app's listed setup display names appear
 * in the uninstall registry. For each app that has matches, it emits the key together with the
 * names that were found. The table uses case-insensitive keys. Scan is cold, so each subscription
 * runs the registry lookups again for every key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using InTouch.FilesManagement.Services.Registry;

namespace InTouch.App.Services.Validations
{
    internal class InstallShieldScanner : IInstallShieldScanner
    {
        /// <summary>
        /// Maps an app key to the setup display names searched for that app. The OrdinalIgnoreCase
        /// comparer makes a key such as "cam2" match "CAM2".
        /// </summary>
        internal static IDictionary<string, IReadOnlyCollection<string>> AppsDeprecatedSetups =
            new Dictionary<string, IReadOnlyCollection<string>>(StringComparer.OrdinalIgnoreCase)
            {
                {"CAM2", new []{"VELNONOR CAM2 2018", "VELNONOR CAM2 2020", "VELNONOR CAD Translator", "VELNONOR Device Center"}},
                {"Device Center", new []{"VELNONOR Device Center"}},
                {"CAD Translator", new []{"VELNONOR CAD Translator"}},
                {"RPM Control Center", new []{"VELNONOR RPM Control Center"}},
                {"RPM Control Station", new []{"VELNONOR RPM Control Station", "VELNONOR Device Center"}},
                {"RPM Control Server", new []{"VELNONOR RPM Control Server"}},
            };

        private readonly IRegistryManager _registryAdapter;

        /// <summary>
        /// An app with no registry match is dropped by the Where. For example, "RPM Control
        /// Station" is emitted only if either of its two names is found. The last Select passes
        /// each tuple through unchanged.
        /// </summary>
        public IObservable<(string, IReadOnlyCollection<string>)> Scan =>
            InstallShieldScanKeys
                .Select(app => (app, _registryAdapter.LookForAppsOnUninstallRegistryByDisplayName(AppsDeprecatedSetups[app])))
                .Where(r => r.Item2.Any())
                .Select(r => r);

        public InstallShieldScanner(IRegistryManager registryAdapter)
        {
            _registryAdapter = registryAdapter;
        }

        public IObservable<string> InstallShieldScanKeys => AppsDeprecatedSetups.Keys.ToObservable();
    }
}
