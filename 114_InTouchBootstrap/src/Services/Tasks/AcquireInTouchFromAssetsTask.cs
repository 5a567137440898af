/*
 * Wraps a single decompress-and-compose step in a composite task that rebuilds InTouch from
 * bundled resources. Its only child has a weight of 100, so the child's progress is the progress
 * of the whole task.
 */
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class AcquireInTouchFromAssetsTask : CompositeTask
    {
        internal AcquireInTouchFromAssetsTask(ILogger logger,
            IInstallSession session,
            IProcessAdapter processAdapter,
            IFileSystemAdapter fileSystemAdapter,
            IAssetsAdapter assetsAdapter,
            ICancellationSource cancellationSource)
            : base("Acquire InTouch from Resources", logger, cancellationSource, false,
                new ComponentTask(100,
                    new DecompressAndComposeInTouchTask("Decompress and Compose InTouch",
                        session,
                        fileSystemAdapter,
                        assetsAdapter,
                        processAdapter,
                        logger,
                        cancellationSource, session.SelfExtractInTouchContentFilePath))
            )
        { }
    }
}
