/*
 * Produces a system information report by running msinfo32 with /nfo, writing to
 * <OutputDir>\MsInfo\MsInfo.nfo. GenerateFile creates the folder, builds a ProcessConfiguration
 * and returns whatever string the basic executor from IExecuteProcessFactory gives back.
 * CompressFile computes the same path and lists it as a single zip entry, without checking that
 * the file exists.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace VELNONOR.AppDiagnostics.SupportData.Files.FileSupport
{
    internal class MsInfoFileSupport : IGenerateFile, IDisplayName, ICompressFile
    {
        private readonly IExecuteProcessFactory _executeProcessFactory;
        private readonly string _baseFolderName = "MsInfo";

        public MsInfoFileSupport(IExecuteProcessFactory executeProcessFactory)
        {
            ArgumentGuard.ArgumentNotNull(executeProcessFactory, nameof(executeProcessFactory));

            _executeProcessFactory = executeProcessFactory;
        }

        public string DisplayName => "MSInfo";

        /// <summary>
        /// Returns an empty string when parameters is null or the token is canceled; otherwise the
        /// executor's result is returned as is.
        /// </summary>
        public string GenerateFile(FileGenerationInfo parameters, CancellationToken token,
            IProgress<double> progressReport = null)
        {
            var filePath = string.Empty;

            if (parameters != null && !IsCancellationRequested(token))
            {
                var filePathToUse = GeneratedMsiInfoFilePath(parameters.OutputDir);

                EnsureFolderExists(filePathToUse);

                // The path is quoted so that an output directory containing spaces reaches
                // msinfo32 as a single argument; the path and token are also passed to the
                // configuration.
                var config = new ProcessConfiguration("msinfo32", $"/nfo \"{filePathToUse}\"", filePathToUse, token);

                // The single-argument GetExecutorFor picks the basic executor.
                filePath = _executeProcessFactory.GetExecutorFor(config).Execute();
            }

            return filePath;
        }

        public IEnumerable<(string, bool, string)> CompressFile(
            FileGenerationInfo parameters, CancellationToken token, IProgress<double> progressReport = null)
        {
            var filesToZip = new List<(string filesToZipPath, bool removeSpecialPath, string specialPath)>();

            if (parameters != null && !IsCancellationRequested(token))
            {
                var filePathToUse = GeneratedMsiInfoFilePath(parameters.OutputDir);

                // The entry carries false and "MsInfo" as its second and third elements.
                filesToZip.Add((filesToZipPath: filePathToUse, removeSpecialPath: false, specialPath: _baseFolderName));
            }

            return filesToZip;
        }

        private static string MsInfoFileName => "MsInfo";

        private static string MsInfoFileExtension => "nfo";

        /// <summary>
        /// Must match between GenerateFile and CompressFile, because both rebuild the path
        /// independently.
        /// </summary>
        private string GeneratedMsiInfoFilePath(string outputDir)
        {
            return FilePathGenerator.Generate(Path.Combine(outputDir, _baseFolderName), MsInfoFileName,
                MsInfoFileExtension);
        }

        private static void EnsureFolderExists(string filePath)
        {
            IoHelper.CreateFolder(Path.GetDirectoryName(filePath));
        }

        private static bool IsCancellationRequested(CancellationToken token)
        {
            return (token != CancellationToken.None && token.CanBeCanceled && token.IsCancellationRequested);
        }
    }
}
