/*
 * Defines a service that produces one file from FileGenerationInfo and returns a string, observing
 * cancellation and optionally reporting progress.
 */
using System;
using System.Threading;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport
{
    public interface IGenerateFile : IDisplayName
    {
        string GenerateFile(
            FileGenerationInfo parameters,
            CancellationToken token,
            IProgress<double> progressReport = null
        );
    }
}
