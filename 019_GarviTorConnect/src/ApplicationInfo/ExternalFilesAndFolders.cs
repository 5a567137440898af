/*
 * Resolves a file either at the given path or inside an executables folder. It prefers the SCENE
 * installation that contains the running assembly and falls back to the Connect installation.
 */
using System.IO;

namespace GarviTor.Connect.ApplicationInfo
{
    public static class ExternalFilesAndFolders
    {
        /// <summary>
        /// This tests File.Exists, so a directory at either location does not count. confirmedPath
        /// is left untouched when the method returns false.
        /// </summary>
        public static bool CheckForResourceInExecutablesFolder(string pathRelativeToCurrent, string pathRelativeToExecutablesFolder, ref string confirmedPath)
        {
            if (File.Exists(pathRelativeToCurrent))
            {
                confirmedPath = pathRelativeToCurrent;
                return true;
            }
            string executablesFolder = "";
            // Because && short-circuits, the Connect lookup runs only when the SCENE lookup fails,
            // and then its result overwrites executablesFolder.
            if (!SceneFilesAndFolders.FindSceneExecutablesFolderForCurrentProcess(out executablesFolder) &&
                !ConnectFilesAndFolders.FindConnectExecutablesFolder(out executablesFolder))
            {
                return false; // no record of an executables folder
            }

            try
            {
                string potentialFilePath = Path.Combine(executablesFolder, pathRelativeToExecutablesFolder);
                if (File.Exists(potentialFilePath))
                {
                    confirmedPath = potentialFilePath;
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
