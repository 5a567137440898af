/*
 * Lists the names of the available file services and runs a full support data generation. The run
 * takes generation info, a cancellation token, an optional progress reporter and optional
 * additional services, and returns a SessionOperationResult.
 */
using VELNONOR.AppDiagnostics.SupportData.Files.Model;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;
using System;
using System.Collections.Generic;
using System.Threading;

namespace VELNONOR.AppDiagnostics.SupportData.Files.Services
{
    public interface ISupportDataFileGeneratorService
    {
        IEnumerable<string> GetNameOfAllServices(AdditionalFileSupportServices additionalFileSupportServices = null);

        SessionOperationResult GenerateSupportDataFile(FileGenerationInfo fileGenerationInfo, CancellationToken token,
            IProgress<SessionOperationProgressInfo> progressReport = null,
            AdditionalFileSupportServices additionalFileSupportServices = null);
    }
}
