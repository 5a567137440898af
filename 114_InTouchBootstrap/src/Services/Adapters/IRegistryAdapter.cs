/*
 * Registry queries: key existence, a value with a default, uninstall entries matched by display
 * name, and an app's version as a semantic version.
 */
using System.Collections.Generic;
using Semver;

namespace InTouch.Bootstrap.Services.Adapters
{
    public interface IRegistryAdapter
    {
        bool KeyExists(string keyPath);
        string GetPathKeyValue(string path, string key, string defaultValue);
        IReadOnlyCollection<string> LookForAppsOnUninstallRegistryByDisplayName(IReadOnlyCollection<string> appsToLookFor);
        SemVersion VersionFor(string app);
    }
}
