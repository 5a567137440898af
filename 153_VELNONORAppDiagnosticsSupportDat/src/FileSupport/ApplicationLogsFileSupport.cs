/*
 * Supplies the application log folders to be packed into a support-data archive. For each distinct
 * requested application code, it asks ILogFolderInfoService for the registered folder and adds it
 * as a directory entry when found with a non-empty path. Each tuple holds the source path with
 * environment variables expanded, true for "is a directory", and the relative location inside the
 * archive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.AppDiagnostics.SupportData.Logs.Services;
using VELNONOR.Utils;
using static System.Environment;

namespace VELNONOR.AppDiagnostics.SupportData.Logs.FileSupport
{
    internal class ApplicationLogsFileSupport : ICompressFile, IDisplayName
    {
        private readonly ILogFolderInfoService _logFolderInfoService;
        private readonly string _baseFolderName = "ApplicationLogs";

        public ApplicationLogsFileSupport(ILogFolderInfoService logFolderInfoService)
        {
            ArgumentGuard.ArgumentNotNull(logFolderInfoService, nameof(logFolderInfoService));
            _logFolderInfoService = logFolderInfoService;
        }

        public string DisplayName => "Application Logs file";

        public IEnumerable<(string, bool, string)> CompressFile(
            FileGenerationInfo parameters,
            CancellationToken token,
            IProgress<double> progressReport = null)
        {
            var result = new List<(string filePath, bool isDirectory, string relativeTargetCompressedFile)>();
            // Null parameters, a null or empty code list, or a token already cancelled at entry
            // all yield an empty list. Cancellation is checked only here, not between codes.
            if ((parameters != null) && !IsCancellationRequested(token) && (parameters.ApplicationCodes != null) &&
                parameters.ApplicationCodes.Any())
            {
                // Distinct uses the default ordinal string comparer, so "App" and "app" are both
                // looked up.
                var applicationCodes = parameters.ApplicationCodes.Distinct().ToList();
                foreach (var applicationCode in applicationCodes)
                {
                    // For code "Billing" the archive target is "ApplicationLogs\Billing".
                    var relativeTargetCompressedFile = $@"{_baseFolderName}\{applicationCode}";
                    var logFolderResult = _logFolderInfoService.GetLogFolderPath(applicationCode);
                    var operationResult = logFolderResult.operationResult;
                    var logFolder = logFolderResult.info;
                    // Codes that are not found, that fail, or that have an empty path are skipped
                    // silently.
                    if(operationResult == OperationResultStatus.Found && !string.IsNullOrEmpty(logFolder.LogFolderPath))
                    {
                        result.Add((ExpandEnvironmentVariables(logFolder.LogFolderPath), true, relativeTargetCompressedFile));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The None token can never be cancelled, so it returns false without further checks.
        /// </summary>
        private static bool IsCancellationRequested(CancellationToken token) =>
            (token != CancellationToken.None) && token.CanBeCanceled && token.IsCancellationRequested;
    }
}
