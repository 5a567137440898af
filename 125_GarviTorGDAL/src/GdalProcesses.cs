/*
 * Locates the gdalwarp and gdaldem tools and runs them with a prepared argument string. On Unix
 * the bare tool name is used, and its presence is checked in the default package directory.
 * Elsewhere a relative gdal\*.exe path is checked through the executables-folder helper, which
 * sets the binary to call. Each Run method checks first and returns false with a message and exit
 * code 0 if the tool is missing. Otherwise it passes on the process runner's result and exit code.
 */
using GarviTor.Connect.ApplicationInfo;
using GarviTor.General.CrossPlatform;
using GarviTor.General.ProcessHandling;
using System;
using System.IO;

namespace GarviTor.GDAL
{
    public static class GdalProcesses
    {


        private static string s_WarpBinaryName = "gdalwarp";
        private static string s_DemBinaryName = "gdaldem";

        /// <summary>
        /// Windows relative paths such as gdal\gdaldem.exe are built from the Unix tool names.
        /// </summary>
        private static string s_WarpExecutableFile = @"gdal\" + s_WarpBinaryName + ".exe";
        private static string s_DemExecutableFile = @"gdal\" + s_DemBinaryName + ".exe";

        /// <summary>
        /// The public checks discard the resolved binary name and only report whether the tool is
        /// available.
        /// </summary>
        public static bool CheckForWarpResources()
        {
            string binaryToCall;
            return CheckForWarpResources(out binaryToCall);
        }

        private static bool CheckForWarpResources(out string binaryToCall)
        {
            binaryToCall = "";
            // binaryToCall is set before the existence check, so it holds the tool name even when
            // the check fails.
            if (UnixUtilities.AreOnUnix())
            {
                binaryToCall = s_WarpBinaryName;
                return File.Exists(Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_WarpBinaryName));
            }
            else
            {
                return ExternalFilesAndFolders.CheckForResourceInExecutablesFolder(s_WarpExecutableFile, s_WarpExecutableFile, ref binaryToCall);
            }
        }

        public static bool CheckForDemResources()
        {
            string binaryToCall;
            return CheckForDemResources(out binaryToCall);
        }

        private static bool CheckForDemResources(out string binaryToCall)
        {
            binaryToCall = "";
            if (UnixUtilities.AreOnUnix())
            {
                binaryToCall = s_DemBinaryName;
                return File.Exists(Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_DemBinaryName));
            }
            else
            {
                return ExternalFilesAndFolders.CheckForResourceInExecutablesFolder(s_DemExecutableFile, s_DemExecutableFile, ref binaryToCall);
            }
        }

        public static bool RunGdalWarp(string arguments, out int exitCode, out string resourceNotFoundMessage)
        {
            exitCode = 0;
            resourceNotFoundMessage = "";

            string binaryToCall;
            if (!CheckForWarpResources(out binaryToCall))
            {
                resourceNotFoundMessage = "Could not locate GDAL WARP executable.";
                return false;
            }
            else
            {
                // Only reached when the tool was found. resourceNotFoundMessage stays empty here,
                // so any failure is signalled by the returned bool and exitCode alone.
                return RunProcess.CreateAndRunProcess(binaryToCall, arguments, out exitCode);
            }
        }

        public static bool RunGdalDem(string arguments, out int exitCode, out string resourceNotFoundMessage)
        {
            exitCode = 0;
            resourceNotFoundMessage = "";

            string binaryToCall;
            if (!CheckForDemResources(out binaryToCall))
            {
                resourceNotFoundMessage = String.Format("Could not locate GDAL DEM executable.");
                return false;
            }
            else
            {
                return RunProcess.CreateAndRunProcess(binaryToCall, arguments, out exitCode);
            }
        }
    }
}
