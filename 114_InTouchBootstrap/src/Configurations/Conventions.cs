/*
 * Fixed names and path builders for the setup: the vendor folder under common application data,
 * the install root under Program Files with app and uninstaller subfolders, and per-app,
 * per-session log folders. Paths are computed on each access from two folder locations read once
 * at type initialization.
 */
using System;
using System.IO;

namespace InTouch.Bootstrap.Configurations
{
    internal static class Conventions
    {
        public const string VelnonorAlias = "Example Vendor";

        public const string InTouch = "InTouch";

        private const string InTouchApp = "intouch.app";

        private const string InTouchUninstaller = "intouch.fulluninstallerapp";

        public const string InTouchAppExe = "InTouch.App.exe";

        public const string InTouchUninstallerExe = "InTouch.FullUninstallerApp.exe";

        public const string LogsSubfolderName = "Logs";

        public const string GlobalSettingsFileName = "global.settings";

        public const string RebootSettingsFileName = "RebootSettings.json";

        /// <summary>
        /// Case-insensitive match against "InTouch"; null gives false.
        /// </summary>
        public static bool IsInTouch(string app) =>
            string.Equals(app, InTouch, StringComparison.InvariantCultureIgnoreCase);

        public static DirectoryInfo VelnonorFolder => new DirectoryInfo(Path.Combine(CommonApplicationDataPath, VelnonorAlias));

        public static string AppsInstallationFolder => Path.Combine(ProgramFilesPath, VelnonorAlias);

        private static string InTouchRootFolder => Path.Combine(AppsInstallationFolder, InTouch);

        public static string InTouchAppFolder => Path.Combine(InTouchRootFolder, InTouchApp);

        public static string InTouchUninstallFolder => Path.Combine(InTouchRootFolder, InTouchUninstaller);

        /// <summary>
        /// Builds &lt;common app data&gt;/&lt;vendor&gt;/Logs/Setups/&lt;app&gt;/&lt;session&gt;;
        /// MainWindowViewModel passes the bundle name and its GUID folder name. The lambda reads
        /// the folder fields only when called, so the fields declared below are set by then.
        /// </summary>
        public static Func<string, string, DirectoryInfo> LogsFolder = (app, session) =>
            new DirectoryInfo(Path.Combine(VelnonorFolder.FullName, LogsSubfolderName, "Setups", app, session));

        private static readonly string CommonApplicationDataPath =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        private static readonly string ProgramFilesPath =
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
    }
}
