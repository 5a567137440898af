/*
 * Exposes zip creation through IGenerateZipFiles. Each call builds a new
 * GenerateZipFilesWithProgressAndCancellation, because that worker keeps per-run size totals and
 * progress state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;

namespace VELNONOR.AppDiagnostics.SupportData.Files.FileSupport
{
    [ExcludeFromCodeCoverage]
    public class ZipGenerationService : IGenerateZipFiles
    {
        /// <summary>
        /// Uses CancellationToken.None and no progress reporter, so the run cannot be canceled and
        /// reports nothing.
        /// </summary>
        public Stream GenerateZip(string zipPath, IEnumerable<(string filePath, string relativePathInZip)> filesToAdd,
            IEnumerable<(string folderPath, string relativePathInZip)> foldersToAdd)
        {
            return GenerateZip(zipPath, filesToAdd, foldersToAdd, CancellationToken.None, null);
        }

        public Stream GenerateZip(string zipPath, IEnumerable<(string filePath, string relativePathInZip)> filesToAdd,
            IEnumerable<(string folderPath, string relativePathInZip)> foldersToAdd, CancellationToken token,
            IProgress<double> progressReport)
        {
            // Returns the worker's stream, which is Stream.Null when nothing was zipped or an
            // error was logged.
            return new GenerateZipFilesWithProgressAndCancellation(zipPath, filesToAdd, foldersToAdd, token, progressReport).GenerateZip();
        }
    }

    public interface IGenerateZipFiles
    {
        Stream GenerateZip(string zipPath, IEnumerable<(string filePath, string relativePathInZip)> filesToAdd,
            IEnumerable<(string folderPath, string relativePathInZip)> foldersToAdd);

        Stream GenerateZip(string zipPath, IEnumerable<(string filePath, string relativePathInZip)> filesToAdd,
            IEnumerable<(string folderPath, string relativePathInZip)> foldersToAdd, CancellationToken token,
            IProgress<double> progressReport);
    }
}
