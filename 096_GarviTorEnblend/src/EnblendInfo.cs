/*
 * Decides which program to launch for enblend and whether the files it needs are present, which
 * depends on the platform. On Unix, when both the fixed enblend.exe path and wine in the
 * installed-packages folder exist, it runs enblend.exe through wine. Otherwise it looks for a
 * native enblend binary in that folder. On other platforms it checks for enblend.exe and its DLLs
 * in an enblend folder beside the calling executable. RunEnblend uses the out/ref overload to get
 * both the binary to call and the final argument string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.General.CrossPlatform;
using GarviTor.General.FileHandling;

namespace GarviTor.Enblend
{
    public static class EnblendInfo
    {
        private static String s_EnblendBinaryName = "enblend";
        /// <summary>
        /// Set once when the type is initialised, so every path below shares this folder.
        /// </summary>
        private static String s_EnblendFolder = Path.Combine(PathUtilities.GetFolderOfCallingExecutable(), s_EnblendBinaryName);
        private static String s_WineBinaryName = "wine";
        private static string s_CloudEnblendExe = "/app/visionstitcher/enblend/enblend.exe";


        public static String EnblendExeFile => Path.Combine(s_EnblendFolder, s_EnblendBinaryName + ".exe");
        /// <summary>
        /// A new list is built on each access, and the non-Unix check requires every file in it to
        /// exist.
        /// </summary>
        public static List<String> RequiredEnblendFiles => new List<String>
                                                {
                                                    EnblendExeFile,
                                                    Path.Combine(s_EnblendFolder, "gsl.dll"),
                                                    Path.Combine(s_EnblendFolder, "gslcblas.dll"),
                                                    Path.Combine(s_EnblendFolder, "Half-2_5.dll"),
                                                    Path.Combine(s_EnblendFolder, "Iex-2_5.dll"),
                                                    Path.Combine(s_EnblendFolder, "IlmImf-2_5.dll"),
                                                    Path.Combine(s_EnblendFolder, "IlmThread-2_5.dll"),
                                                    Path.Combine(s_EnblendFolder, "Imath-2_5.dll"),
                                                    Path.Combine(s_EnblendFolder, "jpeg62.dll"),
                                                    Path.Combine(s_EnblendFolder, "lcms.dll"),
                                                    Path.Combine(s_EnblendFolder, "libpng16.dll"),
                                                    Path.Combine(s_EnblendFolder, "lzma.dll"),
                                                    Path.Combine(s_EnblendFolder, "tiff.dll"),
                                                    Path.Combine(s_EnblendFolder, "vigraimpex.dll"),
                                                    Path.Combine(s_EnblendFolder, "zlib1.dll")
                                                };

        /// <summary>
        /// Checks availability only; the binary name and the adjusted argument string are thrown
        /// away.
        /// </summary>
        public static Boolean ResourcesFound()
        {
            var argumentString = "";
            return ResourcesFound(out _, ref argumentString);
        }

        /// <summary>
        /// arguments is passed by ref because the wine branch puts the exe path in front of it:
        /// "--output x.tif a.tif" becomes "/app/visionstitcher/enblend/enblend.exe --output x.tif
        /// a.tif", and wine is the binary.
        /// </summary>
        public static Boolean ResourcesFound(out String binaryToCall, ref String arguments)
        {
            if (UnixUtilities.AreOnUnix())
            {
                if (File.Exists(s_CloudEnblendExe) && File.Exists(Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_WineBinaryName)))
                {
                    binaryToCall = s_WineBinaryName;
                    arguments = s_CloudEnblendExe + " " + arguments;
                    return true;
                }
                // binaryToCall is set even when the check below fails, because out parameters must
                // be assigned, so callers must act on the return value.
                binaryToCall = s_EnblendBinaryName;
                return File.Exists(Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_EnblendBinaryName));
            }

            // The full exe path is returned, and a single missing DLL makes the result false.
            binaryToCall = EnblendExeFile;
            return RequiredEnblendFiles.All(x => File.Exists(x));              
        }
    }


}
