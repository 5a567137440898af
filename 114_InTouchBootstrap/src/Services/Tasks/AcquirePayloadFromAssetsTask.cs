/*
 * Builds a composite task that extracts the current bundle's payload archive from bundled
 * resources into the session's extracted payload repository. Its only child is an ExtractZipTask
 * with a weight of 100, so that child's progress is the task's progress.
 */
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class AcquirePayloadFromAssetsTask : CompositeTask
    {
        internal AcquirePayloadFromAssetsTask(ILogger logger,
            IInstallSession session,
            IProcessAdapter processAdapter,
            IFileSystemAdapter fileSystemAdapter,
            IAssetsAdapter assetsAdapter,
            ICancellationSource cancellationSource)
            : base($"Acquire and extract {session.Bundle.Name} from Resources", logger, cancellationSource, false,
                new ComponentTask(100,
                    new ExtractZipTask($"SelfExtract {session.Bundle.Name} RunningWizard",
                        logger,
                        processAdapter,
                        fileSystemAdapter,
                        assetsAdapter,
                        session.SelfExtractPayloadContentFilePath,
                        session.ExtractedPayloadRepositoryPath,
                        cancellationSource))
            )
        { }
    }
}
