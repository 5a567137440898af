/*
 * Locates the ffmpeg executable that the other classes here launch, returning both whether it was
 * found and the path or name to start. On Unix it checks for the binary in the package install
 * folder but hands back only the bare name, so launching relies on a PATH lookup. Elsewhere it
 * first tries ffmpeg.exe in an "ffmpeg" subfolder beside the calling executable, then defers to a
 * helper given a parent-relative path.
 */
using System.IO;
using GarviTor.Connect.ApplicationInfo;
using GarviTor.General.CrossPlatform;

namespace GarviTor.Ffmpeg
{
    public static class FfmpegInfo
    {
        private static string s_FfmpegBinaryName = "ffmpeg";
        private static string s_FfmpegExeFile = s_FfmpegBinaryName + ".exe";
        /// <summary>
        /// Computed once when the type initialises, e.g. &lt;exe folder&gt;/ffmpeg/ffmpeg.exe.
        /// </summary>
        private static readonly string s_LocalFfmpegExeFile =
            Path.Combine(General.FileHandling.PathUtilities.GetFolderOfCallingExecutable(), s_FfmpegBinaryName, s_FfmpegExeFile);

        /// <summary>
        /// Same search as CheckForResources, but the path it finds is thrown away.
        /// </summary>
        public static bool ResourcesFound()
        {
            string aFile;
            return CheckForResources(out aFile);
        }

        public static bool CheckForResources(out string binaryToCall)
        {
            if(UnixUtilities.AreOnUnix()==true)
            {
                // On a UNIX type OS, so "system installed" binaries would need to be in-path
                binaryToCall = s_FfmpegBinaryName;

                return File.Exists(
                    Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_FfmpegBinaryName));
            }

            if (File.Exists(s_LocalFfmpegExeFile))
            {
                binaryToCall = s_LocalFfmpegExeFile;
                return true;
            }

            // Must hold a value before it can be passed by ref; whatever the helper writes back is
            // what the caller receives.
            binaryToCall = "";
            return
                ExternalFilesAndFolders.CheckForResourceInExecutablesFolder(
                    ".." + Path.DirectorySeparatorChar + s_FfmpegExeFile,
                    s_FfmpegExeFile, ref binaryToCall);
        }
    }
}
