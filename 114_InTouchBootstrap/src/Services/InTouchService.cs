/*
 * Reports whether InTouch is installed, and its version, by reading its entry under the 64-bit
 * HKLM uninstall key. An app counts as installed only when its uninstall subkey exists and holds
 * both DisplayVersion and UninstallString as strings. Otherwise ReadUninstallInfo yields null,
 * InTouchInstalled is false and Version is null. VersionFor applies the same test to any uninstall
 * key name.
 */
using System;
using Microsoft.Win32;

namespace InTouch.Bootstrap.Services
{
    static class InTouchService
    {
        public const string Name = "InTouch";

        public static bool InTouchInstalled {
            get { return InTouchRegistry != null; }
        }

        public static string Version
        {
            get { return InTouchRegistry?.DisplayVersion; }
        }

        public static Func<string, string> VersionFor
        {
            get
            {
                return (app) => ReadUninstallInfo(app)?.DisplayVersion;
            }
        }

        private static UninstallInfo InTouchRegistry
        {
            get
            {
                return ReadUninstallInfo(Name);
            }
        }

        private static UninstallInfo ReadUninstallInfo(string app)
        {
            // Each helper lambda calls RegistryKey again, so the subkey is opened anew for every
            // read. This null check must come first because VersionSubKey and UninstallSubKey call
            // GetValue on the opened key without checking it.
            if (RegistryKey(app) == null) return null;
            if (DataNotReadable(app)) return null;

            return new UninstallInfo
            {
                DisplayVersion = VersionSubKey(app)
            };
        }

        class UninstallInfo
        {
            public string DisplayVersion { get; set; }
        }
    
        /// <summary>
        /// Registry64 selects the 64-bit view of HKLM regardless of the bitness of the running
        /// process.
        /// </summary>
        private static RegistryKey LocalMachineRoot =>
            Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private static Func<string, RegistryKey> RegistryKey => (app) =>
            LocalMachineRoot.OpenSubKey(
                $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{app}");
        private static Func<string, bool> DataNotReadable => (app) =>
            VersionSubKey(app) == null || UninstallSubKey(app) == null;

        private static Func<string, string> VersionSubKey => (app) =>
            RegistryKey(app).GetValue("DisplayVersion") as string;
        private static Func<string, string> UninstallSubKey => (app) =>
            RegistryKey(app).GetValue("UninstallString") as string;
    }
}
