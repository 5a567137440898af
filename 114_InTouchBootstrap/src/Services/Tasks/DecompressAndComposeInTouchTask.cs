/*
 * Bundles the download's decompression and the composition step into one composite task.
 * Extraction into the session's extracted repository path owns 90 percent of progress, and
 * composing owns 10. The composite gets base 0 and share 90 while extracting, then base 90 and
 * share 10 while composing, and it waits on nothing before it starts.
 */
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class DecompressAndComposeInTouchTask : CompositeTask
    {
        internal DecompressAndComposeInTouchTask(string taskName, IInstallSession session, IFileSystemAdapter fileSystemAdapter, IAssetsAdapter assetsAdapter, IProcessAdapter processAdapter, ILogger logger, ICancellationSource cancellationSource, string downloadedFilePath)
            : base(taskName, logger, cancellationSource, false, new ComponentTask(90, new ExtractZipTask("Decompress InTouch RunningWizard", logger, processAdapter, fileSystemAdapter, assetsAdapter, downloadedFilePath, session.ExtractedInTouchRepositoryPath, cancellationSource)), new ComponentTask(10, new ComposeTempInTouchTask("Compose InTouch", session, fileSystemAdapter, logger, cancellationSource, false)))
        {
        }
    }
}
