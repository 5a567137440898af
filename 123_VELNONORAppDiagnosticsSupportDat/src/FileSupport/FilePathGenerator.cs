/*
 * Builds file paths inside a folder from a prefix, an optional id and an extension. Every argument
 * goes through ArgumentNotNullOrEmptyString first.
 */
using VELNONOR.AppDiagnostics.SupportData.Infrastructure;
using System.IO;

namespace VELNONOR.AppDiagnostics.SupportData.Files.FileSupport
{
    internal static class FilePathGenerator
    {
        public static string Generate(string folderPath, string filePrefix, string fileExtension)
        {
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(folderPath, nameof(folderPath));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(filePrefix, nameof(filePrefix));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(fileExtension, nameof(fileExtension));

            // Example: ("C:\out\MsInfo", "MsInfo", "nfo") gives "C:\out\MsInfo\MsInfo.nfo".
            return Path.Combine(folderPath, $"{filePrefix}.{fileExtension}");
        }

        public static string Generate(string folderPath, string filePrefix, string id, string fileExtension)
        {
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(folderPath, nameof(folderPath));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(filePrefix, nameof(filePrefix));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(id, nameof(id));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(fileExtension, nameof(fileExtension));

            // The id is joined to the prefix with a hyphen: ("C:\out", "Log", "7", "txt") gives
            // "C:\out\Log-7.txt".
            return Path.Combine(folderPath, $"{filePrefix}-{id}.{fileExtension}");
        }
    }
}
