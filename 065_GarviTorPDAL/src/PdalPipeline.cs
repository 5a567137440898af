/*
 * Locates the PDAL executable and runs "pdal pipeline" on a given JSON file. On Unix it checks for
 * the binary in the default installed-packages folder and calls it by name. Elsewhere it resolves
 * the bundled pdal.exe through the executables-folder helper, which fills in the path to call.
 */
using System.IO;

using GarviTor.Connect.ApplicationInfo;
using GarviTor.General;
using GarviTor.General.CrossPlatform;
using GarviTor.General.Extensions;
using GarviTor.General.ProcessHandling;

namespace GarviTor.PDAL
{
	public class PdalPipeline
	{
        private static string s_PdalBinaryName = "pdal";
        private static string s_ExecutableFile = @"pdal\" + s_PdalBinaryName + ".exe";

        public static bool CheckForResources()
        {
            return CheckForResources(out _);
        }

        private static bool CheckForResources(out string binaryToCall)
        {
            binaryToCall =  "";
            if (UnixUtilities.AreOnUnix())
            {
                binaryToCall = s_PdalBinaryName;
                var curDir = Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_PdalBinaryName);
                return File.Exists(curDir);
            }
            else
            {
                return ExternalFilesAndFolders.CheckForResourceInExecutablesFolder(s_ExecutableFile, s_ExecutableFile, ref binaryToCall);
            }
        }

		/// <summary>
		/// The message is set only when the executable cannot be found, with exitCode left at 0.
		/// Otherwise the result and exit code come from the started process.
		/// </summary>
		public static bool RunPipeline(string jsonFilePath, out int exitCode, out string resourceNotFoundMessage)
        {
            exitCode = 0;

            resourceNotFoundMessage = "";
            if (!CheckForResources(out string binaryToCall))
            {
                resourceNotFoundMessage = "Could not locate PDAL executable.";
                return false;
            }
            
            // The JSON path is quoted so that a path containing spaces reaches PDAL as one
            // argument.
            return RunProcess.CreateAndRunProcess(binaryToCall, $"pipeline {jsonFilePath.SurroundWithQuotes()}", out exitCode);
        }
    }
}
