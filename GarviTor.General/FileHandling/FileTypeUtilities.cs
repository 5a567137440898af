using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarviTor.General.FileHandling
{
    /// <summary>
    /// The file types the tools read and write. The data-file extensions are given without the
    /// dot (they are written after "." in messages and file names); the image extensions carry it,
    /// as they are compared with Path.GetExtension.
    /// </summary>
    public static class FileTypeUtilities
    {
        public const string DotGarviTorFileExtension = "garvitor";
        public const string GsRefFileExtension = "gs-ref";
        public const string GsTrajFileExtension = "gs-traj";
        public const string GsVisionFileExtension = "gs-vision";
        public const string GsStaticFileExtension = "gs-static";
        public const string JsonFileExtension = "json";
        public const string TextFileExtension = "txt";
        public const string CSVFileExtension = "csv";
        public const string LASFileExtension = "las";
        public const string LAZFileExtension = "laz";
        public const string MP4FileExtension = "mp4";
        public const string INSVFileExtension = "insv";
        public const string JPGFileExtension = ".jpg";
        public const string PNGFileExtension = ".png";

        public static string JPGFileFilter { get; } = FilterFromExtension(JPGFileExtension);
        public static string PNGFileFilter { get; } = FilterFromExtension(PNGFileExtension);

        /// <summary>
        /// True when the path ends in the extension (with or without its dot), in any letter case.
        /// </summary>
        public static bool HasFileExtension(this string filePath, string extension)
        {
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(extension))
            {
                return false;
            }

            return string.Equals(Path.GetExtension(filePath).TrimStart('.'), extension.TrimStart('.'), StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasFileExtension(this string filePath, IEnumerable<string> extensions)
        {
            return extensions != null && extensions.Any(x => HasFileExtension(filePath, x));
        }

        /// <summary>
        /// A file-dialogue filter such as "PCN Files (*.pcn)|*.pcn".
        /// </summary>
        public static string FilterFromExtension(string extension)
        {
            string bare = extension.TrimStart('.');
            return $"{bare.ToUpperInvariant()} Files (*.{bare})|*.{bare}";
        }

        /// <summary>
        /// A pattern matching a path with the extension in lower or upper case, e.g.
        /// ".*\.(json|JSON)$".
        /// </summary>
        public static string RegexFromExtension(string extension)
        {
            return RegexFromExtensions(new[] { extension });
        }

        public static string RegexFromExtensions(IEnumerable<string> extensions)
        {
            var alternatives = extensions.Select(x => System.Text.RegularExpressions.Regex.Escape(x.TrimStart('.')))
                                         .SelectMany(x => new[] { x.ToLowerInvariant(), x.ToUpperInvariant() })
                                         .Distinct();
            return @".*\.(" + string.Join("|", alternatives) + ")$";
        }
    }
}
