/*
 * Exports one event log category to a file and lists that file for compression. GenerateFile
 * builds the output path, creates its folder and hands the export to a subclass through
 * GenerateEventLogFile. CompressFile computes the same path and returns it as a single zip entry
 * tuple, without checking that the file exists. Both rely on GeneratedEventLogFilePath giving the
 * same result for the same output directory, so the file is only there to compress once
 * GenerateFile has run.
 */
using VELNONOR.AppDiagnostics.SupportData.Infrastructure;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace VELNONOR.AppDiagnostics.SupportData.Files.FileSupport
{
    internal abstract class BaseEventLogFileSupport : IGenerateFile, IDisplayName, ICompressFile
    {
        /// <summary>
        /// Event log category, such as "Application", used in the display name and in the file
        /// name.
        /// </summary>
        private readonly string _category;
        private readonly string _baseFolderName = "EventLogs";

        /// <summary>
        /// Each argument goes through ArgumentNotNullOrEmptyString before either value is stored.
        /// </summary>
        protected BaseEventLogFileSupport(string category, string eventLogFileExtension)
        {
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(category, nameof(category));
            ArgumentGuardExtension.ArgumentNotNullOrEmptyString(eventLogFileExtension, nameof(eventLogFileExtension));

            _category = category;
            EventLogFileExtension = eventLogFileExtension;
        }

        public string DisplayName => $"EventLog ({_category})";

        /// <summary>
        /// Returns the written path, or an empty string when parameters is null, the token is
        /// already canceled or the subclass reports failure; progressReport is not used here.
        /// </summary>
        public string GenerateFile(FileGenerationInfo parameters, CancellationToken token,
            IProgress<double> progressReport = null)
        {
            var filePath = string.Empty;

            if (parameters != null && !IsCancellationRequested(token))
            {
                var filePathToUse = GeneratedEventLogFilePath(parameters.OutputDir);

                EnsureFolderExists(filePathToUse);

                // The subclass's boolean alone decides whether the caller gets the path or an
                // empty string.
                if (GenerateEventLogFile(_category, parameters.EventLogsDate, filePathToUse))
                {
                    filePath = filePathToUse;
                }
            }

            return filePath;
        }

        /// <summary>
        /// Subclasses write the log for the category and date to logFilePath and return whether
        /// that worked.
        /// </summary>
        protected abstract bool GenerateEventLogFile(string logCategory, DateTime logTime, string logFilePath);

        /// <summary>
        /// Returns one tuple with the expected path, or an empty list when parameters is null or
        /// the token is canceled.
        /// </summary>
        public IEnumerable<(string, bool, string)> CompressFile(
            FileGenerationInfo parameters, CancellationToken token, IProgress<double> progressReport = null)
        {
            var filesToZip = new List<(string filesToZipPath, bool removeSpecialPath, string specialPath)>();

            if (parameters != null && !IsCancellationRequested(token))
            {
                var filePathToUse = GeneratedEventLogFilePath(parameters.OutputDir);

                // The entry carries false and the base folder name as its second and third
                // elements.
                filesToZip.Add((filesToZipPath: filePathToUse, removeSpecialPath: false, specialPath: _baseFolderName));
            }

            return filesToZip;
        }

        private string EventLogFileName => $"EventLogs-{_category}";

        private string EventLogFileExtension { get; }

        /// <summary>
        /// Example: OutputDir "C:\out", category "System" and extension "log" give
        /// "C:\out\EventLogs\EventLogs-System.log". The txt and evtx variants of one category
        /// differ only by extension, so they do not overwrite each other.
        /// </summary>
        private string GeneratedEventLogFilePath(string outputDir)
        {
            return FilePathGenerator.Generate(Path.Combine(outputDir, _baseFolderName), EventLogFileName,
                EventLogFileExtension);
        }

        private static void EnsureFolderExists(string filePath)
        {
            IoHelper.CreateFolder(Path.GetDirectoryName(filePath));
        }

        private static bool IsCancellationRequested(CancellationToken token)
        {
            // True only when the token can be canceled and cancellation has already been
            // requested.
            return (token != CancellationToken.None && token.CanBeCanceled && token.IsCancellationRequested);
        }
    }
}
