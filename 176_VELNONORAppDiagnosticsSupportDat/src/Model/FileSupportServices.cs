/*
 * Holds the generator and compressor services as settable collections; both stay null until they
 * are assigned.
 */
using System.Collections.Generic;
using VELNONOR.AppDiagnostics.SupportData.Infrastructure.FileSupport;

namespace VELNONOR.AppDiagnostics.SupportData.Infrastructure.Model
{
    public class FileSupportServices
    {
        public IEnumerable<IGenerateFile> GenerateFileServices { get; set; }
        public IEnumerable<ICompressFile> CompressFileServices { get; set; }
    }
}
