using System;
using System.Reflection;

namespace GarviTor.General.ConsoleApplications
{
    /// <summary>
    /// Shared helpers of the command-line tools: file-name patterns for option validation and the
    /// version text printed in the help description.
    /// </summary>
    public static class ConsoleUtilites
    {
        public const string JsonFileExtension = "json";

        public const string TrajFileExtensionRegex = @".*\.(txt|TXT|gs-traj|GS-TRAJ)$";
        public const string LasLazFileExtensionRegex = @".*\.(las|LAS|laz|LAZ)$";
        public const string JsonFileExtensionRegex = @".*\.(json|JSON)$";
        public const string TextFileExtensionRegex = @".*\.(txt|TXT)$";
        public const string CSVFileExtensionRegex = @".*\.(csv|CSV)$";
        public const string GSRefFileExtensionRegex = @".*\.(gs-ref|GS-REF)$";
        public const string GSVisionFileExtensionRegex = @".*\.(gs-vision|GS-VISION)$";
        public const string GSStaticFileExtensionRegex = @".*\.(gs-static|GS-STATIC)$";
        public const string DotGarviTorFileExtensionRegex = @".*\.(garvitor|GARVITOR)$";
        public const string E57FileExtensionRegex = @".*\.(e57|E57)$";
        public const string PlyFileExtensionRegex = @".*\.(ply|PLY)$";

        /// <summary>
        /// The informational version of the assembly, or null when it carries none.
        /// </summary>
        public static string TryGetInformationalVersion(this Assembly assembly)
        {
            return assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        }

        /// <summary>
        /// The informational version of the assembly, or an empty string when it carries none.
        /// </summary>
        public static string GetInformationalVersion(Assembly assembly)
        {
            return TryGetInformationalVersion(assembly) ?? string.Empty;
        }

        /// <summary>
        /// Major.Minor.Build.Revision, or an empty string for no version.
        /// </summary>
        public static string FormatVersion(Version version)
        {
            return version == null ? string.Empty : version.ToString();
        }
    }
}
