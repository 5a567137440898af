using System;
using System.IO;

namespace GarviTor.General.FileHandling
{
    public static class PathUtilities
    {
        /// <summary>
        /// The folder of the running program, where the helper programs it starts are installed.
        /// </summary>
        public static string GetFolderOfCallingExecutable()
        {
            return Path.GetDirectoryName(Environment.ProcessPath ?? AppContext.BaseDirectory) ?? AppContext.BaseDirectory;
        }
    }
}
