/*
 * Progress arguments that count extracted files against the total to extract, inside an optional
 * overall percentage window.
 */
namespace InTouch.Bootstrap.Services.Tasks.Progress;

public class FilesExtractedProgressEventArgs : ProgressEventArgs
{
    public FilesExtractedProgressEventArgs(long numberOfFilesExtracted, long totalFiles, int progressWindowStartPercentage = 0, int progressWindowPercentage = 100)
        : base(ProgressType.NumberOfFiles, numberOfFilesExtracted, totalFiles, progressWindowStartPercentage, progressWindowPercentage)
    { }
}
