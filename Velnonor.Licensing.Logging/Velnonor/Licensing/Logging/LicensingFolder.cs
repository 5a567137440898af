using System;
using System.IO;

namespace Velnonor.Licensing.Logging
{
    /// <summary>
    /// Folders of the licensing applications under the machine-wide application data folder;
    /// each is created when first asked for.
    /// </summary>
    public static class LicensingFolder
    {
        public static string RootFolder => Ensure(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VELNONOR Technologies", "Licensing"));

        public static string LogFolder => Ensure(Path.Combine(RootFolder, "Logs"));

        /// <summary>Log folder of the InTouch proxy (010).</summary>
        public static string LogFolderClient => Ensure(Path.Combine(LogFolder, "InTouchProxy"));

        /// <summary>Log folder of the Licensing Manager (088).</summary>
        public static string LogFolderManager => Ensure(Path.Combine(LogFolder, "Licensing Manager"));

        private static string Ensure(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
