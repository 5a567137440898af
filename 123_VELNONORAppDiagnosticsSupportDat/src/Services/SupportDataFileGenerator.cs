/*
 * Produces the support data zip for one session. It creates a temporary folder named after the
 * session, lets every generation service write its files there, asks every compression service
 * which files to include, and hands those files to the zip service. At each stage the regular
 * service group runs before the additional one. Progress is reported in percent on a fixed scale:
 * preparing at 5, generation from 5.1 to 80, compression from 80.1 to 94.9 and completion at 95.
 * The temporary folder is deleted on every exit from the try block, and failures become a Faulted
 * result instead of exceptions.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Files.Model;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.Utils;
using Velnonor.Logging;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Services
{
    internal class SupportDataFileGenerator
    {
        private readonly IGenerateZipFiles _zipService;
        private readonly FileSupportServices _fileServices;
        private readonly AdditionalFileSupportServices _additionalFileSupportServices;
        /// <summary>
        /// Progress checkpoints in percent. The margins keep neighbouring ranges from touching, so
        /// one service's last report stays just below the next service's first.
        /// </summary>
        private const double StartOperation = 5;
        private const double StartFileGeneration = 5.1;
        private const double EndFileGeneration = 80;
        private const double StartFileCompression = 80.1;
        private const double EndFileCompression = 94.9;
        private const double EndOperation = 95;
        private const double FileGenerationSpaceMargin = 0.1;
        private const double FileCompressionSpaceMargin = 0.1;

        /// <summary>
        /// Only the zip service is required. Either service group may be null, in which case the
        /// matching Has checks are false and that group is skipped.
        /// </summary>
        public SupportDataFileGenerator(IGenerateZipFiles zipService,
            FileSupportServices fileServices = null,
            AdditionalFileSupportServices additionalFileSupportServices = null)
        {
            ArgumentGuard.ArgumentNotNull(zipService, nameof(zipService));
            _zipService = zipService;
            _fileServices = fileServices;
            _additionalFileSupportServices = additionalFileSupportServices;
        }

        public SessionOperationResult GenerateSupportDataZipFile(FileGenerationInfo fileGenerationInfo,
            CancellationToken token,
            IProgress<SessionOperationProgressInfo> progressReport = null)
        {
            ArgumentGuard.ArgumentNotNull(fileGenerationInfo, nameof(fileGenerationInfo));
            var generateFilePath = string.Empty;
            var generatedFileFolder = string.Empty;

            // A token cancelled before the call returns Canceled without creating or deleting any
            // folder, since this check sits outside the try block.
            if (IsCancellationRequested(token))
                return GetCancelledSessionOperationResult();

            try
            {
                ReportProgress(progressReport,
                    SessionOperationProgressInfo.SessionOperationCurrentStage.Preparing,
                    StartOperation, string.Empty);
                // Any folder left under the same session name is removed first, so files from an
                // earlier run cannot end up in the zip.
                generatedFileFolder = PrepareFolderToGenerateFiles(fileGenerationInfo.SessionId);

                if (HasAnyFileGenerationService)
                    GenerateSupportFiles(_fileServices?.GenerateFileServices, fileGenerationInfo,
                        generatedFileFolder, token,
                        progressReport);

                if (HasAnyAdditionalFileGenerationService)
                    GenerateSupportFiles(_additionalFileSupportServices?.GenerateFileServices, fileGenerationInfo,
                        generatedFileFolder, token,
                        progressReport);


                // Without any compression service nothing can reach the zip, so the generated
                // files are discarded and the result is Faulted, even when generation ran.
                if (HasAnyFileCompressionService || HasAnyAdditionalFileCompressionService)
                {
                    var zipPath = GeneratedSupportDataFilePath(fileGenerationInfo.OutputDir, fileGenerationInfo.OutputName);
                    PrepareFolderToCompressFiles(zipPath);
                    using (var zipStream = CompressFiles(zipPath, fileGenerationInfo, generatedFileFolder, token,
                        progressReport))
                    {
                        // The stream is closed before the checks below, and null and Stream.Null
                        // are skipped; the using block still disposes the stream afterwards.
                        if (zipStream is not null && zipStream != Stream.Null)
                            zipStream.Close();

                        // Cancellation is checked only after compression has finished, so a
                        // cancelled run reports Canceled even if a zip file was written.
                        if (IsCancellationRequested(token))
                            return GetCancelledSessionOperationResult();

                        // Success is decided by the zip file existing at its final path, not by
                        // the returned stream.
                        if (IoHelper.FileExists(zipPath))
                            generateFilePath = zipPath;
                        else
                            return GetFaultedSessionOperationResult();
                    }

                    ReportProgress(progressReport,
                        SessionOperationProgressInfo.SessionOperationCurrentStage.Completing,
                        EndOperation, string.Empty);
                }
                else
                {
                    Log.For(this).Debug("There are no files to generate SupportData file.");
                    return GetFaultedSessionOperationResult();
                }
            }
            catch
            {
                // Any exception from folder preparation, a service or the zip service becomes
                // Faulted, and the finally block still removes the temporary folder.
                return GetFaultedSessionOperationResult();
            }
            finally
            {
                // This also runs for the early Canceled and Faulted returns inside the try block,
                // so generated files never outlive the call.
                IoHelper.DeleteFolderAndContents(generatedFileFolder);
            }

            return GetCompletedSessionOperationResult(generateFilePath);
        }

        /// <summary>
        /// Each of these checks treats a null group, a null list and an empty list alike as having
        /// no services.
        /// </summary>
        private bool HasAnyFileGenerationService =>
            _fileServices?.GenerateFileServices != null && _fileServices.GenerateFileServices.Any();

        private bool HasAnyAdditionalFileGenerationService =>
            _additionalFileSupportServices?.GenerateFileServices != null &&
            _additionalFileSupportServices.GenerateFileServices.Any();

        private bool HasAnyFileCompressionService =>
            _fileServices?.CompressFileServices != null && _fileServices.CompressFileServices.Any();

        private bool HasAnyAdditionalFileCompressionService =>
            _additionalFileSupportServices?.CompressFileServices != null &&
            _additionalFileSupportServices.CompressFileServices.Any();


        private static SessionOperationResult GetCompletedSessionOperationResult(string generateFilePath)
        {
            return
                new SessionOperationResult(SessionOperationResult.OperationStatusResult.Completed, generateFilePath);
        }

        private static SessionOperationResult GetFaultedSessionOperationResult()
        {
            return new SessionOperationResult(SessionOperationResult.OperationStatusResult.Faulted, string.Empty);
        }

        private static SessionOperationResult GetCancelledSessionOperationResult()
        {
            return new SessionOperationResult(SessionOperationResult.OperationStatusResult.Canceled, string.Empty);
        }

        private static void ReportProgress(IProgress<SessionOperationProgressInfo> progressReport,
            SessionOperationProgressInfo.SessionOperationCurrentStage currentStage,
            double progressValue, string fileName)
        {
            progressReport?.Report(new SessionOperationProgressInfo(currentStage, progressValue, fileName));
        }

        private static void ReportProgress(IProgress<SessionOperationProgressInfo> progressReport,
            SessionOperationProgressInfo.SessionOperationCurrentStage currentStage,
            double progressValue, double minProgressValue, double maxProgressValue, string fileName)
        {
            // Maps a value on the 0 to 100 scale onto the given range. For example, with 5.1 to
            // 80, a value of 50 becomes 74.9 * 50 / 100 + 5.1 = 42.55.
            var finalProgressValue = ((maxProgressValue - minProgressValue) * progressValue / 100) + minProgressValue;
            ReportProgress(progressReport, currentStage, finalProgressValue, fileName);
        }

        private static bool IsCancellationRequested(CancellationToken token)
        {
            // True only for a cancellable token that has been signalled; a default token always
            // gives false.
            return token != CancellationToken.None && token.CanBeCanceled && token.IsCancellationRequested;
        }

        private static string PrepareFolderToGenerateFiles(string sessionId)
        {
            // The folder lives under the temp path and is named by the session id, so two runs
            // with the same id share and clear the same folder.
            var generatedFileFolder = Path.Combine(Path.GetTempPath(), sessionId);
            IoHelper.DeleteFolderAndContents(generatedFileFolder);
            IoHelper.CreateFolder(generatedFileFolder);
            return generatedFileFolder;
        }

        private static void PrepareFolderToCompressFiles(string zipFilePath)
        {
            IoHelper.CreateFolder(Path.GetDirectoryName(zipFilePath));
        }

        private static void GenerateSupportFiles(IEnumerable<IGenerateFile> generateFilesServices,
            FileGenerationInfo fileGenerationInfo, string fileGenerationFolder, CancellationToken token,
            IProgress<SessionOperationProgressInfo> progressReport = null)
        {
            // Callers reach this only with a non-empty group, so totalServices is at least 1 and
            // never zero in the divisions below.
            var allFileServices = generateFilesServices.ToArray();
            var totalServices = allFileServices.Length;
            var filesNamesGenerated = new string[totalServices];
            IProgress<double> progressReportPerFileGenerated = null;
            // This is integer division. With 3 services each step adds 33, so the loop's final
            // report uses 98.9 on the 0 to 100 scale rather than 100.
            var progressPerService = 100 / totalServices;
            var accumulatedProgress = 0;
            // This is each service's own slice of the 5.1 to 80 range. With 2 services a slice is
            // 37.45 wide, so after the margins the first service gets 5.2 to 42.45 and the second
            // 42.65 to 79.9.
            var progressSpace = (EndFileGeneration - StartFileGeneration) / totalServices;
            for (var pos = 0; pos < totalServices; pos++)
            {
                // Cancellation stops the loop before the next service starts. The caller still
                // goes on to compression and decides the Canceled result there.
                if (IsCancellationRequested(token))
                    break;
                var fileName = allFileServices[pos].DisplayName;
                ReportProgress(progressReport, SessionOperationProgressInfo.SessionOperationCurrentStage.Generating,
                    accumulatedProgress + FileGenerationSpaceMargin, StartFileGeneration, EndFileGeneration, fileName);

                if (progressReport is not null)
                {
                    var minProgress = StartFileGeneration + progressSpace * pos + FileGenerationSpaceMargin;
                    var maxProgress = StartFileGeneration + progressSpace * (pos + 1) - FileGenerationSpaceMargin;
                    // A new reporter is created for each service, so that service's own 0 to 100
                    // progress lands inside its slice. When the caller passes no reporter, the
                    // services receive null.
                    progressReportPerFileGenerated = new Progress<double>(fileProgressValue =>
                    {
                        ReportProgress(progressReport, SessionOperationProgressInfo.SessionOperationCurrentStage.Generating,
                            fileProgressValue, minProgress, maxProgress, fileName);
                    });
                }

                // Each service gets a new info object built with the temporary folder as its first
                // argument. The caller's name, session, event log date and application codes are
                // passed through unchanged.
                var fileGenerationInfo1 = new FileGenerationInfo(fileGenerationFolder, fileGenerationInfo.OutputName,
                    fileGenerationInfo.SessionId, fileGenerationInfo.EventLogsDate,
                    fileGenerationInfo.ApplicationCodes);
                filesNamesGenerated[pos] = allFileServices[pos].GenerateFile(fileGenerationInfo1, token,
                    progressReportPerFileGenerated);
                accumulatedProgress += progressPerService;
                
                ReportProgress(progressReport, SessionOperationProgressInfo.SessionOperationCurrentStage.Generating,
                    accumulatedProgress - FileGenerationSpaceMargin, StartFileGeneration, EndFileGeneration, fileName);
            }
        }

        /// <summary>
        /// Collects the files to zip from the regular and then the additional compression services
        /// and splits them by their error flag. It passes both lists to the zip service, which
        /// writes the zip at zipPath and returns a stream.
        /// </summary>
        private Stream CompressFiles(string zipPath, FileGenerationInfo fileGenerationInfo,
            string fileGenerationFolder, CancellationToken token,
            IProgress<SessionOperationProgressInfo> progressReport = null)
        {
            var zipFileName = Path.GetFileName(zipPath);
            IProgress<double> progressReportCompression = null;
            ReportProgress(progressReport, SessionOperationProgressInfo.SessionOperationCurrentStage.Compressing,
                StartFileCompression, zipFileName);

            if (progressReport is not null)
                progressReportCompression = new Progress<double>(fileProgressValue =>
                {
                    ReportProgress(progressReport, SessionOperationProgressInfo.SessionOperationCurrentStage.Compressing,
                        fileProgressValue, StartFileCompression + FileCompressionSpaceMargin,
                        EndFileCompression - FileCompressionSpaceMargin, zipFileName);
                });

            var fileGenerationInfo1 = new FileGenerationInfo(fileGenerationFolder, fileGenerationInfo.OutputName,
                fileGenerationInfo.SessionId, fileGenerationInfo.EventLogsDate,
                fileGenerationInfo.ApplicationCodes);
            var filesToCompress =
                new List<(string baseFilePath, bool GenerationError, string generatedFileName)>();

            if (HasAnyFileCompressionService)
            {
                var attachmentFilesPathGenerated = GetPathForCompression(_fileServices.CompressFileServices,
                    fileGenerationInfo1, token, progressReportCompression);

                if (attachmentFilesPathGenerated is not null && attachmentFilesPathGenerated.Any())
                    filesToCompress.AddRange(attachmentFilesPathGenerated);
            }

            if (HasAnyAdditionalFileCompressionService)
            {
                var attachmentFilesPathGenerated = GetPathForCompression(_additionalFileSupportServices.CompressFileServices,
                    fileGenerationInfo1, token, progressReportCompression);

                if (attachmentFilesPathGenerated is not null && attachmentFilesPathGenerated.Any())
                    filesToCompress.AddRange(attachmentFilesPathGenerated);
            }

            // Entries flagged with a generation error go to the zip service in a separate list
            // from the normal ones. Each entry keeps its base path and generated name, and the
            // order follows the services.
            var originalFilesToAddOnZip = filesToCompress.Where(tuple => !tuple.GenerationError)
                .Select(tuple => (tuple.baseFilePath, tuple.generatedFileName))
                .ToArray();

            var problematicFilesToAddOnZip = filesToCompress.Where(tuple => tuple.GenerationError)
                .Select(tuple => (tuple.baseFilePath, tuple.generatedFileName))
                .ToArray();

            var fileStream = _zipService.GenerateZip(zipPath, originalFilesToAddOnZip, problematicFilesToAddOnZip, token,
                progressReportCompression);

            ReportProgress(progressReport, SessionOperationProgressInfo.SessionOperationCurrentStage.Compressing,
                EndFileCompression, zipFileName);
            return fileStream;
        }

        private IList<(string baseFilePath, bool GenerationError, string generatedFileName)> GetPathForCompression(
            IEnumerable<ICompressFile> availableCompressFilesServices, FileGenerationInfo fileGenerationInfo,
            CancellationToken token, IProgress<double> progressReport = null)
        {
            // Services run one after another in enumeration order. A service that returns null or
            // nothing adds no entries, and the returned list is never null.
            var filesToAddOnZip = new List<(string baseFilePath, bool GenerationError, string generatedFileName)>();
            if (availableCompressFilesServices is not null)
            {
                foreach (var compressFile in availableCompressFilesServices.ToList())
                {
                    var pathFilesToCompressed = compressFile.CompressFile(fileGenerationInfo, token, progressReport);
                    if (pathFilesToCompressed is not null && pathFilesToCompressed.Any())
                        filesToAddOnZip.AddRange(pathFilesToCompressed);
                }
            }

            return filesToAddOnZip;
        }

        private static string GeneratedSupportDataFilePath(string outputDir, string outputName)
        {
            // Appends .zip only when it is missing, using a case-sensitive check: "report" becomes
            // "report.zip", while "Report.ZIP" becomes "Report.ZIP.zip".
            var zipName = outputName.EndsWith(".zip") ? outputName : outputName + ".zip";
            return Path.Combine(outputDir, zipName);
        }
    }
}
