/*
 * Reads the local machine registry: checks whether a key exists, reads a value with a fallback,
 * finds installed apps by uninstall display name and parses an app's display version. KeyExists
 * and GetPathKeyValue accept paths copied with a hive prefix, strip it, and open under
 * Registry.LocalMachine with the process's default view. The two uninstall lookups instead open
 * the 64-bit view explicitly and read beneath UninstallRoot. No state is kept between calls; each
 * method opens and disposes its own keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Semver;

namespace InTouch.Bootstrap.Services.Adapters;

public class LocalMachineRegistryAdapter : IRegistryAdapter
{
    private const string _hKeyLocalMachineKeyAsRoot = @"HKEY_LOCAL_MACHINE\";
    private const string _computerHKeyLocalMachineAsRoot = @"Computer\HKEY_LOCAL_MACHINE\";
    private const string _computerHKeyLocalMachineKey = @"Computer\HKEY_LOCAL_MACHINE";
    private const string _hKeyLocalMachineKey = "HKEY_LOCAL_MACHINE";
    public static string UninstallRoot => @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

    public bool KeyExists(string keyPath)
    {
        keyPath = RemoveLocalMachinePrefixFromPath(keyPath);

        using var key = Registry.LocalMachine.OpenSubKey(keyPath);

        return key != null;
    }

    public string GetPathKeyValue(string keyPath, string key, string defaultValue)
    {
        // A missing key or value makes GetValue yield null, which Convert.ToString turns into an
        // empty string, so both cases return defaultValue. Non-string values are converted too: a
        // DWORD of 1 comes back as "1".
        keyPath = RemoveLocalMachinePrefixFromPath(keyPath);

        using var registryKey = Registry.LocalMachine.OpenSubKey(keyPath);
        var regValue = Convert.ToString(registryKey?.GetValue(key));

        return string.IsNullOrEmpty(regValue) ? defaultValue : regValue;
    }

    /// <summary>
    /// The checks run in order, each on the previous result, and all ignore case. The forms with a
    /// trailing backslash come first so the separator is removed too:
    /// "Computer\HKEY_LOCAL_MACHINE\SOFTWARE\X" matches the first check and becomes "SOFTWARE\X",
    /// and no later check matches. The bare hive names handle a path that is just the hive, leaving
    /// an empty string.
    /// </summary>
    private static string RemoveLocalMachinePrefixFromPath(string keyPath)
    {
        if (keyPath.StartsWith(_computerHKeyLocalMachineAsRoot, StringComparison.InvariantCultureIgnoreCase))
        {
            keyPath = keyPath.Substring(_computerHKeyLocalMachineAsRoot.Length);
        }

        if (keyPath.StartsWith(_hKeyLocalMachineKeyAsRoot, StringComparison.InvariantCultureIgnoreCase))
        {
            keyPath = keyPath.Substring(_hKeyLocalMachineKeyAsRoot.Length);
        }

        if (keyPath.StartsWith(_computerHKeyLocalMachineKey, StringComparison.InvariantCultureIgnoreCase))
        {
            keyPath = keyPath.Substring(_computerHKeyLocalMachineKey.Length);
        }

        if (keyPath.StartsWith(_hKeyLocalMachineKey, StringComparison.InvariantCultureIgnoreCase))
        {
            keyPath = keyPath.Substring(_hKeyLocalMachineKey.Length);
        }

        return keyPath;
    }

    public IReadOnlyCollection<string> LookForAppsOnUninstallRegistryByDisplayName(IReadOnlyCollection<string> appsToLookFor)
    {
        List<string> appsFound = new();

        using (RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
        {
            using RegistryKey? uninstallRootKey = localMachineRegistryKey.OpenSubKey(UninstallRoot, writable: false);

            // Without an uninstall root there is nothing to scan, so the caller gets an empty list
            // rather than null.
            if (uninstallRootKey == null)
            {
                return appsFound;
            }

            foreach (string subKeyName in uninstallRootKey.GetSubKeyNames())
            {
                using RegistryKey? subKey = uninstallRootKey.OpenSubKey(subKeyName, writable: false);

                if (subKey == null)
                {
                    continue;
                }

                var displayNameAttribute = subKey.GetValue("DisplayName") as string;

                if (!string.IsNullOrWhiteSpace(displayNameAttribute))
                {
                    // The whole display name must equal an entry, ignoring case; partial names do
                    // not match. The caller's spelling is what gets added, and a name is added
                    // once per matching entry, so results can hold duplicates.
                    IEnumerable<string> matches = appsToLookFor.Where(app => displayNameAttribute.Equals(app, StringComparison.InvariantCultureIgnoreCase));

                    appsFound.AddRange(matches);
                }

                subKey.Close();
            }

            return appsFound;
        }
    }

    /// <summary>
    /// The app argument is an uninstall subkey name, not a display name.
    /// </summary>
    public SemVersion? VersionFor(string app)
    {
        using RegistryKey localMachineRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        using RegistryKey? uninstallRootKey = localMachineRegistryKey.OpenSubKey(UninstallRoot, writable: false);
        using RegistryKey? registryKey = uninstallRootKey?.OpenSubKey(app, writable: false);
        var version = registryKey?.GetValue("DisplayVersion", "") as string;

        // A missing key or value gives null or "", which fails to parse and yields null. The Any
        // style accepts loose forms, so "10.0" parses as 10.0.0.
        return SemVersion.TryParse(version, SemVersionStyles.Any, out var semVersion) ? semVersion : null;
    }
}
