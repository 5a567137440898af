/*
 * Public entry point for building the support data file. It keeps the zip service and the regular
 * generation and compression services, and for each request creates a SupportDataFileGenerator
 * that also receives any additional services passed with that request. It adds outer progress
 * reports at 0 and 100 around the generator's own 5 to 95 range, and it can list the display names
 * of all the services it would run.
 */
using System;
using System.Collections.Generic;
using VELNONOR.AppDiagnostics.SupportData.Files.Model;
using System.Linq;
using System.Threading;
using VELNONOR.AppDiagnostics.SupportData.Files.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using VELNONOR.Utils;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Services
{
    /// <summary>
    /// SupportDataFileGeneratorService
    /// </summary>
    /// <seealso cref="ISupportDataFileGeneratorService" />
    public class SupportDataFileGeneratorService : ISupportDataFileGeneratorService
    {
        private const double ProgressComplete = 100;
        private readonly IGenerateZipFiles _zipService;
        private readonly FileSupportServices _fileServices;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportDataFileGeneratorService"/> class.
        /// </summary>
        /// <param name="zipService">The zip service.</param>
        /// <param name="generateFilesServices">The generate files services.</param>
        /// <param name="compressFilesServices">The compress files services.</param>
        public SupportDataFileGeneratorService(IGenerateZipFiles zipService,
            IEnumerable<IGenerateFile> generateFilesServices,
            IEnumerable<ICompressFile> compressFilesServices)
        {
            ArgumentGuard.ArgumentNotNull(zipService, nameof(zipService));
            _zipService = zipService;
            // The two lists are stored as given; either may be null, which the generator treats as
            // having no services of that kind.
            _fileServices = new FileSupportServices()
                {GenerateFileServices = generateFilesServices, CompressFileServices = compressFilesServices};
        }

        /// <summary>
        /// Gets the name of all services.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetNameOfAllServices(
            AdditionalFileSupportServices additionalFileSupportServices = null)
        {
            var generateServices = GetDisplayNameForServices(_fileServices?.GenerateFileServices);
            var compressServices = GetDisplayNameForServices(_fileServices?.CompressFileServices);
            var additionalGenerateServices =
                GetDisplayNameForServices(additionalFileSupportServices?.GenerateFileServices);
            var additionalCompressServices =
                GetDisplayNameForServices(additionalFileSupportServices?.CompressFileServices);
            // Union removes duplicate names, so services sharing a display name appear once. The
            // order is regular generation, regular compression, additional generation, then
            // additional compression.
            return generateServices.Union(compressServices).Union(additionalGenerateServices)
                .Union(additionalCompressServices);
        }

        /// <inheritdoc />
        public SessionOperationResult GenerateSupportDataFile(FileGenerationInfo fileGenerationInfo,
            CancellationToken token,
            IProgress<SessionOperationProgressInfo> progressReport = null,
            AdditionalFileSupportServices additionalFileSupportServices = null)
        {
            ArgumentGuard.ArgumentNotNull(fileGenerationInfo, nameof(fileGenerationInfo));
            // A request cancelled before the call still receives this 0 report, because the
            // generator checks cancellation only after it.
            ReportProgress(progressReport,
                SessionOperationProgressInfo.SessionOperationCurrentStage.Preparing, 0, string.Empty);

            // A new generator is built for each call, so additional services apply only to this
            // request and never to later ones.
            var generatorService =
                new SupportDataFileGenerator(_zipService, _fileServices, additionalFileSupportServices);
            var result = generatorService.GenerateSupportDataZipFile(fileGenerationInfo, token, progressReport);
            // The final 100 is reported only for Completed; Faulted and Canceled runs stop at
            // whatever the generator last reported.
            if (result.OperationStatus == SessionOperationResult.OperationStatusResult.Completed)
                ReportProgress(progressReport, SessionOperationProgressInfo.SessionOperationCurrentStage.Completing,
                    ProgressComplete, string.Empty);
            return result;
        }

        private static IEnumerable<string> GetDisplayNameForServices(IEnumerable<IDisplayName> fileServices)
        {
            // A null group gives an empty sequence, so Union above never receives null.
            return fileServices is null
                ? new string[] { }
                : fileServices.Select(service => service.DisplayName).ToArray();
        }

        private static void ReportProgress(IProgress<SessionOperationProgressInfo> progressReport,
            SessionOperationProgressInfo.SessionOperationCurrentStage currentStage,
            double progressValue, string fileName)
        {
            progressReport?.Report(new SessionOperationProgressInfo(currentStage, progressValue, fileName));
        }
    }
}
