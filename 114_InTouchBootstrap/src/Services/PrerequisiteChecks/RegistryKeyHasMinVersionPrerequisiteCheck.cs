/*
 * Reports a prerequisite as installed when the version stored at its registry key is at least the
 * configured minimum. Both strings go through the same lenient parser, and any parse failure means
 * not installed.
 */
using System;
using InTouch.Bootstrap.Services.Adapters;

namespace InTouch.Bootstrap.Services.PrerequisiteChecks
{
    internal class RegistryKeyHasMinVersionPrerequisiteCheck : IPrerequisiteCheck
    {
        private readonly IRegistryAdapter _adapter;
        private readonly Prerequisite _prerequisiteToCheck;

        public RegistryKeyHasMinVersionPrerequisiteCheck(IRegistryAdapter adapter, Prerequisite prerequisiteToCheck)
        {
            _adapter = adapter;
            _prerequisiteToCheck = prerequisiteToCheck;
        }

        public bool IsInstalled()
        {
            var isMinVersionParsed = TryParseVersion(_prerequisiteToCheck.RegistryKeyValue, out var minVersion);
            if (!isMinVersionParsed)
            {
                return false;
            }

            // Passes "0" as the adapter's third argument. If that string comes back, it parses as
            // 0.0, which is below any minimum greater than 0.0.
            var isCurrentVersionParsed = TryParseVersion(_adapter.GetPathKeyValue(
                    _prerequisiteToCheck.RegistryPath, _prerequisiteToCheck.RegistryKey, "0"),
                out var currentVersion);

            if (!isCurrentVersionParsed)
            {
                return false;
            }

            return currentVersion >= minVersion;
        }

        private static bool TryParseVersion(string version, out Version versionParsed)
        {
            versionParsed = null;

            if (string.IsNullOrWhiteSpace(version))
            {
                return false;
            }

            // A leading v or V is dropped, so "v4.8" parses as 4.8.
            if (version.StartsWith("v", StringComparison.InvariantCultureIgnoreCase))
            {
                version = version[1..];
            }

            if (Version.TryParse(version, out versionParsed))
            {
                return true;
            }

            // System.Version needs at least major.minor, so a lone number such as "4" is retried
            // as "4.0". Dotted text that still fails to parse, like "4.x", is rejected.
            var versions = version.Split('.');
            if (versions.Length != 1)
            {
                return false;
            }

            return Version.TryParse(versions[0] + ".0", out versionParsed);
        }
    }
}
