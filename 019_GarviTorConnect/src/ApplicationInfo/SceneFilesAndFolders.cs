/*
 * Works out which installed copy of SCENE, or of legacy iQscene, the current process was loaded
 * from. It gathers installation folders recorded as registry subkey names under each license in
 * both the machine and the user hive. The running assembly's location is matched against them as a
 * prefix. FindAllSceneInstallationPathsInRegistry walks those keys and opens each one through
 * OpenRegistryKey. FindSceneExecutablesFolderForCurrentProcess adds the LidarOS\executables suffix
 * to the matched folder.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GarviTor.Connect.ApplicationInfo
{
    public static class SceneFilesAndFolders
    {
        /// <summary>
        /// Inside this class the name RegistryHive means this nested enum, not the Microsoft.Win32
        /// type, and it covers only the two roots this lookup reads.
        /// </summary>
        private enum RegistryHive
        {
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE
        }

        public static bool FindSceneExecutablesFolderForCurrentProcess(out string sceneInstallFolder)
        {
            sceneInstallFolder = "";
            string sceneInstallationFolder = "";
            if (FindSceneInstallationFolderForCurrentProcess(out sceneInstallationFolder))
            {
                // The suffix is appended without checking that it exists. For example, "C:/SCENE"
                // gives "C:/SCENE\LidarOS\executables".
                sceneInstallFolder = Path.Combine(sceneInstallationFolder, @"LidarOS", @"executables");
                return true;
            }
            return false;
        }
        public static bool FindSceneInstallationFolderForCurrentProcess(out string sceneInstallFolder)
        {
            sceneInstallFolder = "";
            try
            {
                string sceneInstallationFolder = "";
                // Registry key names cannot contain backslashes, so the recorded folders are
                // compared against the assembly path after its backslashes become forward slashes.
                string selfDir = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(@"\", "/");

                List<string> allPotentialSceneInstallationFolders = new List<string>();

                // 1. Look in the machine registry for the installation path, current SCENE version
                allPotentialSceneInstallationFolders.AddRange(FindAllSceneInstallationPathsInRegistry(RegistryHive.HKEY_LOCAL_MACHINE, "SCENE"));
                // 2. Look in the machine registry for the installation path, legacy iQscene version
                allPotentialSceneInstallationFolders.AddRange(FindAllSceneInstallationPathsInRegistry(RegistryHive.HKEY_LOCAL_MACHINE, "iQscene"));
                // 3. Look in the user registry for the installation path, current SCENE version
                allPotentialSceneInstallationFolders.AddRange(FindAllSceneInstallationPathsInRegistry(RegistryHive.HKEY_CURRENT_USER, "SCENE"));
                // 4. Look in the user registry for the installation path, legacy iQscene version
                allPotentialSceneInstallationFolders.AddRange(FindAllSceneInstallationPathsInRegistry(RegistryHive.HKEY_CURRENT_USER, "iQscene"));

                // The first prefix match wins, checked in list order: machine SCENE, machine
                // iQscene, user SCENE, user iQscene. StartsWith here is case-sensitive, so
                // differences in drive-letter case prevent a match.
                foreach(string candidateSceneInstallationFolder in allPotentialSceneInstallationFolders)
                {
                    if (selfDir.StartsWith(candidateSceneInstallationFolder))
                    {
                        sceneInstallationFolder = candidateSceneInstallationFolder;
                        break;
                    }
                }

                // An empty string means no candidate matched. Directory.Exists accepts the
                // forward-slash form.
                if (sceneInstallationFolder.Length > 0 && Directory.Exists(sceneInstallationFolder))
                {
                    sceneInstallFolder = sceneInstallationFolder;
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns the subkey names under Settings\&lt;license&gt;\Installations for every license
        /// key of the product. Those names themselves are the folders. The result is an empty list
        /// when the Settings key is missing, and a license without an Installations key adds
        /// nothing.
        /// </summary>
        private static List<string> FindAllSceneInstallationPathsInRegistry(RegistryHive hive, string productName)
        {
            List<string> discoveredInstallationFolders = new List<string>();

            string settingsPath = "SOFTWARE\\VELNONOR\\" + productName + "\\Settings";
            using (RegistryKey key = OpenRegistryKey(hive, settingsPath))
            {
                if (key != null)
                {
                    string[] licenses = key.GetSubKeyNames();
                    foreach (string licenseName in licenses)
                    {
                        string installsPath = settingsPath + "\\" + licenseName + "\\Installations";
                        using (RegistryKey installKey = OpenRegistryKey(hive, installsPath))
                        {
                            if (installKey != null)
                            {
                                string[] installPaths = installKey.GetSubKeyNames();
                                discoveredInstallationFolders.AddRange(installPaths);
                            }
                        }
                    }
                }
            }
            return discoveredInstallationFolders;
        }

        /// <summary>
        /// OpenSubKey opens the key read-only and returns null when it is absent, which callers
        /// check. Any hive other than the machine one falls through to the current user.
        /// </summary>
        private static RegistryKey OpenRegistryKey(RegistryHive hive, string path)
        {
            switch (hive)
            {
                case RegistryHive.HKEY_LOCAL_MACHINE:
                    return Registry.LocalMachine.OpenSubKey(path);

                case RegistryHive.HKEY_CURRENT_USER:
                default:
                    return Registry.CurrentUser.OpenSubKey(path);
            }
        }
    }
}
