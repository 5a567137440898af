/*
 * Finds apps that still have older setups registered, by searching the uninstall registry for each
 * app's deprecated display names. Scan emits the dictionary keys as an observable and queries the
 * registry adapter once per key as that key is emitted. It passes on only the apps with at least
 * one hit, each paired with what the adapter returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using InTouch.Bootstrap.Services.Adapters;

namespace InTouch.Bootstrap.Services.Win32Registry.InstallShieldScanner
{
    internal class InstallShieldScanner : IInstallShieldScanner
    {
        /// <summary>
        /// Keys are app names compared without regard to case. Values are the display names
        /// searched for, and the same display name can be listed under several apps, as Device
        /// Center is.
        /// </summary>
        internal static IDictionary<string, IReadOnlyCollection<string>> AppsDeprecatedSetups =
            new Dictionary<string, IReadOnlyCollection<string>>(StringComparer.OrdinalIgnoreCase)
            {
                {
                    "CAM2",
                    new []
                    {
                        $"VELNONOR CAM2 2018",
                        $"VELNONOR CAM2 2020",
                        $"VELNONOR CAD Translator",
                        $"VELNONOR Device Center"
                    }
                },
                {
                    "RPM Control Center",
                    new []
                    {
                        $"VELNONOR RPM Control Center"
                    }
                },
                {
                    "RPM Control Station",
                    new []
                    {
                        $"VELNONOR RPM Control Station",
                        $"VELNONOR Device Center"
                    }
                },
                {
                    "RPM Control Server",
                    new []
                    {
                        $"VELNONOR RPM Control Server"
                    }
                }
            };

        private readonly IRegistryAdapter _registryAdapter;

        /// <summary>
        /// This is a cold observable, so each subscription repeats every registry query. The first
        /// item of each tuple is the dictionary key, for example CAM2.
        /// </summary>
        public IObservable<(string upgradeCode, IReadOnlyCollection<string> values)> Scan =>
            InstallShieldScanKeys
                .Select(app => (app, _registryAdapter.LookForAppsOnUninstallRegistryByDisplayName(AppsDeprecatedSetups[app])))
                .Where(r => r.Item2.Any())
                .Select(r => r);

        public InstallShieldScanner(IRegistryAdapter registryAdapter)
        {
            _registryAdapter = registryAdapter;
        }

        /// <summary>
        /// Keys are emitted in the order the dictionary enumerates them.
        /// </summary>
        public IObservable<string> InstallShieldScanKeys => AppsDeprecatedSetups.Keys.ToObservable();
    }
}
