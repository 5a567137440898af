using System;
using System.IO;

namespace GarviTor.General.FileHandling
{
    public static class PathUtilities
    {
        /// <summary>
        /// The folder of the running program (also when started through the dotnet host), where the
        /// helper programs it starts are installed.
        /// </summary>
        public static string GetFolderOfCallingExecutable()
        {
            return Path.GetFullPath(AppContext.BaseDirectory);
        }
    }
}
