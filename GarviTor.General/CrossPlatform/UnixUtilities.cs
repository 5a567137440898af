using System;

namespace GarviTor.General.CrossPlatform
{
    /// <summary>
    /// On Unix the external programs (pdal, gdal, ffmpeg, ...) come from the system packages
    /// rather than from folders beside the executable.
    /// </summary>
    public static class UnixUtilities
    {
        public static string DefaultPathOfInstalledPackages { get; } = "/usr/bin";

        public static bool AreOnUnix()
        {
            return OperatingSystem.IsLinux() || OperatingSystem.IsMacOS() || OperatingSystem.IsFreeBSD();
        }
    }
}
