/*
 * Builds the machine-wide log folder path by combining the common application data folder, a fixed
 * company name and AppName. Each read of ApplicationData also creates the folder, with widened
 * permissions on Windows.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper
{
    [ExcludeFromCodeCoverage]
    public static class ApplicationFolder
    {
        private static readonly string _company = "VELNONOR Technologies";

        public static string AppName
        {
            get
            {
                return "SupportDataLogs";
            }
        }

        public static string ApplicationData
        {
            get
            {
                return BaseApplicationFolder(
                    System.Environment.GetFolderPath(
                        System.Environment.SpecialFolder.CommonApplicationData),
                    _company,
                    AppName);
            }
        }

        private static string BaseApplicationFolder(string initialFolderPath, string companyName, string appName)
        {
            var result = Path.Combine(initialFolderPath, companyName, appName);
            // Runs on every ApplicationData get; CreateFolder skips an existing folder, but on
            // Windows the access rule is applied again on each call.
            IoHelper.CreateFolderWithPermissions(result);
            return result;
        }
    }
}
