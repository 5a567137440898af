/*
 * Locates the Nona binary and the files it needs, and reports whether they are present. On Windows
 * the binary and its libraries are expected in a nona folder beside the running executable, and
 * every listed file must exist. On Unix only the bare binary name is returned, and a single file
 * is checked under the installed-packages path. RunNona and NonaProjector call ResourcesFound
 * before they use the binary.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.General.CrossPlatform;
using GarviTor.General.FileHandling;

namespace GarviTor.Nona
{
    public static class NonaInfo
    {
        /// <summary>
        /// Must stay declared above s_NonaFolder, because static fields initialise in text order;
        /// moving it below would hand Path.Combine a null.
        /// </summary>
        private static string s_NonaBinaryName = "nona";
        private static string s_NonaFolder = Path.Combine(PathUtilities.GetFolderOfCallingExecutable(),s_NonaBinaryName);

        public static string NonaExeFile
        {
            get { return Path.Combine(s_NonaFolder, s_NonaBinaryName + ".exe"); }
        }

        /// <summary>
        /// Does not currently include VC++ runtime or omp / timing library
        /// </summary>
        public static List<string> RequiredNonaFiles
        {
            get
            {
                // A new list is built on each read, so a caller can change the returned list
                // without affecting later checks.
                return new List<string>
                {
                    NonaExeFile,
                    Path.Combine(s_NonaFolder, "exiv2.dll"),
                    Path.Combine(s_NonaFolder, "glew32.dll"),
                    Path.Combine(s_NonaFolder, "Half-2_5.dll"),
                    Path.Combine(s_NonaFolder, "huginbase.dll"),
                    Path.Combine(s_NonaFolder, "Iex-2_5.dll"),
                    Path.Combine(s_NonaFolder, "IlmImf-2_5.dll"),
                    Path.Combine(s_NonaFolder, "IlmThread-2_5.dll"),
                    Path.Combine(s_NonaFolder, "Imath-2_5.dll"),
                    Path.Combine(s_NonaFolder, "jpeg62.dll"),
                    Path.Combine(s_NonaFolder, "lcms.dll"),
                    Path.Combine(s_NonaFolder, "libcharset.dll"),
                    Path.Combine(s_NonaFolder, "libexpat.dll"),
                    Path.Combine(s_NonaFolder, "libiconv.dll"),
                    Path.Combine(s_NonaFolder, "libpng16.dll"),
                    Path.Combine(s_NonaFolder, "lzma.dll"),
                    Path.Combine(s_NonaFolder, "openblas.dll"),
                    Path.Combine(s_NonaFolder, "pano13.dll"),
                    Path.Combine(s_NonaFolder, "sqlite3.dll"),
                    Path.Combine(s_NonaFolder, "tiff.dll"),
                    Path.Combine(s_NonaFolder, "vigraimpex.dll"),
                    Path.Combine(s_NonaFolder, "zlib1.dll"),
                };
            }
        }
        
        public static bool ResourcesFound()
        {
            string binaryToCall;
            return ResourcesFound(out binaryToCall);
        }

        /// <summary>
        /// binaryToCall is set on both branches before the existence check, so callers get a name
        /// to run even when the result is false.
        /// </summary>
        public static bool ResourcesFound(out string binaryToCall)
        {
            if (UnixUtilities.AreOnUnix())
            {
                binaryToCall = s_NonaBinaryName;

                return File.Exists(Path.Combine(UnixUtilities.DefaultPathOfInstalledPackages, s_NonaBinaryName));
            }

            binaryToCall = NonaExeFile;
            return RequiredNonaFiles.All(x => File.Exists(x));
        }
    }
}
