/*
 * Copies embedded vendor library DLLs into the shared folder in HaspFolderPath. Install walks
 * every manifest resource name of this assembly. Names that do not match
 * VendorLibrariesFileNameRegex, or that belong to another vendor code when one is given, are
 * skipped as not required. A matching library is written when no file of that name exists in the
 * folder, or when its file version, read from a temporary extracted copy, is greater than the
 * local one.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Velnonor.Licensing.HASPDriverDeploy.Utils
{
    internal class VendorLibrariesInstaller
    {
        private const string HaspFolderPath = @"C:\Program Files (x86)\Common Files\Aladdin Shared\HASP\";
        /// <summary>
        /// Example: resource Package.haspvlib_1234.dll gives group 0 haspvlib_1234.dll, used as the
        /// target file name, and group 3 1234, which is compared with the vendor code.
        /// </summary>
        private const string VendorLibrariesFileNameRegex = @"((haspvlib_)(\d+)(.dll))";

        /// <summary>
        /// Returns false, ending the loop, at the first library that fails to install or on an
        /// exception. Otherwise it returns true, including when no resource matches. An empty
        /// vendorCode means libraries for all vendor codes.
        /// </summary>
        public static bool Install(string vendorCode)
        {
            var result = true;
            try
            {
                FileLogger.WriteInfo($"Vendor libraries update started.");
                var manifestResources = Extractor.GetManifestResourceNames();
                foreach (var resource in manifestResources)
                {
                    result = !IsResourceInstallRequired(resource, vendorCode) || InstallResource(resource);
                    if (!result)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FileLogger.WriteError($"Error details, {ex.GetType().Name}: {ex.Message}.");
                result = false;
            }

            FileLogger.WriteInfo($"Vendor libraries update ended with result [{result}].");
            return result;
        }

        /// <summary>
        /// Returns false for non-matching names and for other vendors' libraries, and true when the
        /// target file is absent or older.
        /// </summary>
        private static bool IsResourceInstallRequired(string resourceName, string vendorCode)
        {
            var is_required = false;
            var pattern = new Regex(VendorLibrariesFileNameRegex);
            var match = pattern.Match(resourceName);

            if (match.Success)
            {
                var resourceVendorCode = match.Groups[3].Value;
                if (IsValidResourceToInstall(vendorCode, resourceVendorCode))
                {
                    var resource_filename = match.Groups[0].Value;
                    var localFilePath = Path.Combine(HaspFolderPath, resource_filename);
                    var localFileExists = LocalResourceExists(localFilePath);
                    var isNewerVersion = false;

                    if (localFileExists)
                    {
                        FileLogger.WriteWarning($"DLL {resourceName} detected at {localFilePath}.");
                        isNewerVersion = IsResourceNewerVersion(resourceName, resource_filename, localFilePath);
                        FileLogger.WriteInfo(isNewerVersion ? $"Local {resourceName} version is older than new resource version." :
                                                              $"Local {resourceName} file version is equal or newer than installer version.");
                    }
                    else
                    {
                        FileLogger.WriteInfo($"DLL {resourceName} does not exist at {localFilePath}.");
                    }

                    is_required = !localFileExists | isNewerVersion;
                }
            }
            return is_required;
        }

        /// <summary>
        /// Uses plain string equality on the digits, so 01234 does not match 1234.
        /// </summary>
        private static bool IsValidResourceToInstall(string vendorCode, string resourceVendorCode)
        {
            return string.IsNullOrEmpty(vendorCode) || vendorCode == resourceVendorCode;
        }

        private static bool LocalResourceExists(string localFilePath)
        {
            return FileExists(localFilePath);
        }

        private static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// Extracts the resource to the temp folder only to read its version, then deletes that
        /// copy. A failed extraction returns false, so the existing local file is kept. A file
        /// version that Version cannot parse makes the constructor throw; that exception is not
        /// caught here and ends Install with false.
        /// </summary>
        private static bool IsResourceNewerVersion(string resourceName, string resourceFileName, string localFilePath)
        {
            var result = false;
            var resourcefilePath = Path.Combine(Path.GetTempPath(), resourceFileName);

            if (Extractor.ExtractResource(resourceName, resourcefilePath) == 0)
            {
                var localVersion = new Version(GetFileVersion(localFilePath));
                var thisVersion = new Version(GetFileVersion(resourcefilePath));
                FileLogger.WriteInfo($"Versions for ({resourceFileName})");
                FileLogger.WriteInfo($"Local file version: {localVersion}");
                FileLogger.WriteInfo($"Installer file version: {thisVersion}");

                if (thisVersion.CompareTo(localVersion) > 0)
                {
                    FileLogger.WriteInfo($"Local file version older than installer version.");
                    result = true;
                }
                else
                {
                    FileLogger.WriteInfo($"Local file version equal or newer than installer version.");
                }
            }

            Extractor.DeleteFile(resourcefilePath);

            return result;
        }

        private static string GetFileVersion(string filePath)
        {
            return FileVersionInfo.GetVersionInfo(filePath).FileVersion;
        }

        /// <summary>
        /// Writes the resource straight over the target path, since Extractor.ExtractResource
        /// deletes any existing file first. A name that does not match the pattern returns false.
        /// </summary>
        private static bool InstallResource(string resourceName)
        {
            var result = false;
            var pattern = new Regex(VendorLibrariesFileNameRegex);
            var match = pattern.Match(resourceName);

            if (match.Success)
            {
                var resource_filename = match.Groups[0].Value;
                var filePath = Path.Combine(HaspFolderPath, resource_filename);

                try
                {
                    if (Extractor.ExtractResource(resourceName, filePath) == 0)
                    {
                        FileLogger.WriteInfo($"DLL {resourceName} deployed to {filePath}.");
                        result = true;
                    }
                    else
                    {
                        FileLogger.WriteError($"Unable to deploy DLL {resourceName} to {filePath}.");
                    }
                }
                catch (Exception ex)
                {
                    FileLogger.WriteError($"Error details, {ex.GetType().Name}: {ex.Message}.");
                }
            }

            return result;
        }
    }
}
