/*
 * Defines a compressor that turns a FileGenerationInfo into a sequence of three-value tuples,
 * observing a cancellation token and optionally reporting progress as a double.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport
{
    public interface ICompressFile : IDisplayName
    {
        IEnumerable<(string, bool, string)> CompressFile(
            FileGenerationInfo parameters,
            CancellationToken token,
            IProgress<double> progressReport = null
        );
    }
}
