/*
 * Finds where the Connect application is installed on a Windows machine and builds paths beneath
 * that folder. FindConnectInstallFolder checks three registry values and then two fixed default
 * folders, and returns the first one that exists on disk. FindConnectExecutablesFolder and
 * CheckForConnectSubFolder both build on that lookup. Nothing is cached, so every call reads the
 * registry and the file system again.
 */
using Microsoft.Win32;
using System.IO;

namespace GarviTor.Connect.ApplicationInfo
{
    public static class ConnectFilesAndFolders
    {
        public static string DefaultConnectPath { get { return @"C:\Program Files\Velnonor Connect"; } }

        public static string DefaultGarviTorConnectPath { get { return @"C:\Program Files\GarviTor Connect"; } }

        public static string ExecutablesFolder { get { return @"executables"; } }

        /// <summary>
        /// Built from the Velnonor default folder only, so it does not reflect a registry-recorded
        /// or GarviTor-folder installation.
        /// </summary>
        public static string DefaultConnectExecutablesPath { get { return Path.Combine(ApplicationInfo.ConnectFilesAndFolders.DefaultConnectPath, ExecutablesFolder); } }

        /// <summary>
        /// On success this appends "executables" to the install folder but never checks that the
        /// subfolder exists. On failure the out value stays an empty string and the method returns
        /// false.
        /// </summary>
        public static bool FindConnectExecutablesFolder(out string connectExecutablesFolder)
        {
            connectExecutablesFolder = "";
            string connectInstallFolder = "";
            if (FindConnectInstallFolder(out connectInstallFolder))
            {
                connectExecutablesFolder = Path.Combine(connectInstallFolder, ExecutablesFolder);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The sources are tried in a fixed order, and the first folder that exists wins, so later
        /// sources are never consulted. On failure the out value is an empty string.
        /// </summary>
        public static bool FindConnectInstallFolder(out string connectInstallFolder)
        {
            connectInstallFolder = "";

            // 1. the Uninstall registry  the newer installer
            try
            {
                // Directory.Exists returns false for null or empty input, so a missing value moves
                // on to the next source. A value that is not a string makes the cast throw, and
                // the catch below absorbs that too.
                string potentialInstallFolder = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\VELNONORConnect_is1", "InstallLocation", "");
                if (Directory.Exists(potentialInstallFolder))
                {
                    connectInstallFolder = potentialInstallFolder; return true;
                }
            }
            catch { }// happens if there is no such key

            // 2. the older Uninstall registry
            try
            {
                string potentialInstallFolder = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\GarvitorConnect_is1", "InstallLocation", "");
                if (Directory.Exists(potentialInstallFolder))
                {
                    connectInstallFolder = potentialInstallFolder; return true;
                }
            }
            catch { }// happens if there is no such key

            // 3. the CurrentControlSet registry
            try
            {
                string potentialInstallFolder = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Connect\Parameters", "AppDirectory", "");
                if (Directory.Exists(potentialInstallFolder))
                {
                    connectInstallFolder = potentialInstallFolder; return true;
                }
            }
            catch { }// happens if there is no such key

            // 4. the Velnonor default folder
            if (Directory.Exists(DefaultConnectPath))
            {
                connectInstallFolder = DefaultConnectPath; return true;
            }

            // 5. the GarviTor default folder
            if (Directory.Exists(DefaultGarviTorConnectPath))
            {
                connectInstallFolder = DefaultGarviTorConnectPath; return true;
            }

            return false;
        }

        /// <summary>
        /// The path is first tried as given, which resolves relative to the current working
        /// directory. Only then is it resolved under the install folder. For example, "data" under
        /// "C:\Program Files\Velnonor Connect" becomes "C:\Program Files\Velnonor Connect\data".
        /// confirmedPath is written only when the method returns true. A rooted
        /// pathRelativeToConnect makes Path.Combine ignore the install folder.
        /// </summary>
        public static bool CheckForConnectSubFolder(string pathRelativeToCurrent, string pathRelativeToConnect, ref string confirmedPath)
        {
            if (Directory.Exists(pathRelativeToCurrent))
            {
                confirmedPath = pathRelativeToCurrent;
                return true;
            }
            string connectInstallFolder = "";
            if (!FindConnectInstallFolder(out connectInstallFolder))
            {
                return false; // no record of the Connect installation folder
            }

            // Path.Combine can throw on characters that are invalid in a path. Catching that turns
            // it into a plain false result.
            try
            {
                string potentialConnectFilePath = Path.Combine(connectInstallFolder, pathRelativeToConnect);
                if (Directory.Exists(potentialConnectFilePath))
                {
                    confirmedPath = potentialConnectFilePath;
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
