/*
 * Rebuilds an InTouch folder under the session's temp root from extracted repository content. It
 * first finds the manifest named InTouch among the extracted manifest files. It then copies each
 * dependency, which is stored under its URL-escaped hash, to that dependency's destination folder
 * and file name. Cancellation is checked before the manifest search and before each copy.
 */
using System;
using System.IO;
using System.Linq;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.DataServicesClient.DTOs.Manifests;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class ComposeTempInTouchTask:SetupTask, IAcquisitionTask
    {
        private readonly IInstallSession _session;
        private readonly IFileSystemAdapter _fileSystemAdapter;

        public ComposeTempInTouchTask(string name, IInstallSession session, IFileSystemAdapter fileSystemAdapter,
            ILogger logger, ICancellationSource cancellationSource, bool hasWait = false) :
            base(name, logger, cancellationSource, hasWait)
        {
            _session = session;
            _fileSystemAdapter = fileSystemAdapter;
        }

        protected override void AbortWork()
        {
        }

        public override (TaskResult, string[]) DoWork()
        {
            var result = ComposeInTouchFromAcquiredFiles();

            // A cancel that arrives after the last copy still turns a Success result into
            // Canceled.
            return (CancellationSource.IsCanceled ? TaskResult.Canceled : result, new string[0]);
        }

        protected TaskResult ComposeInTouchFromAcquiredFiles()
        {
            LogDebug("Composing InTouch service folder from downloaded content");

            var inTouchManifest = GetInTouchManifestFromExtractedManifests();

            // A missing manifest gives Failed here, whether no manifest matched or the search was
            // canceled. In the canceled case, DoWork then reports Canceled instead.
            return inTouchManifest != null ? ComposeTemporaryInTouchFolder(inTouchManifest) : TaskResult.Failed;
        }

        private TaskResult ComposeTemporaryInTouchFolder(Manifest manifest)
        {
            // The root is created before the loop, so the folder exists even when the manifest
            // lists no dependencies.
            _fileSystemAdapter.EnsureDirectoryExists(_session.TempInTouchRootPath);

            var testDeployFileCopyCount = 0;
            foreach (var file in manifest.Dependencies)
            {
                if (CancellationSource.IsCanceled)
                    return TaskResult.Canceled;

                // Source files are named by their escaped hash, so characters such as '/' and '+'
                // do not break the path. For example, the hash ab/c+ is looked up as ab%2Fc%2B.
                var encodedFileHash = Uri.EscapeDataString(file.FileHash);
                var extractedSourcePath = Path.Combine(_session.ExtractedInTouchRepositoryFilesDir, encodedFileHash);
                var testDeployDestinationPath = Path.Combine(_session.TempInTouchRootPath, file.DestinationPath);
                var testDeployFilePath = Path.Combine(testDeployDestinationPath, file.FileName);

                _fileSystemAdapter.EnsureDirectoryExists(testDeployDestinationPath);
                // Overwrite is true, so files left by an earlier compose are replaced. If two
                // dependencies share a destination folder and file name, the later one wins.
                _fileSystemAdapter.CopyFile(extractedSourcePath, testDeployFilePath, true);

                testDeployFileCopyCount++;
            }

            LogDebug($@"Copied {testDeployFileCopyCount} InTouch files to rebuild InTouch folder.");

            return TaskResult.Success;
        }

        private Manifest GetInTouchManifestFromExtractedManifests()
        {
            if (CancellationSource.IsCanceled)
                return null;

            // The adapter handles the case where the directory holds no files yet, using the 60
            // and 5000 arguments as given. The list is materialized so its count can be logged.
            var extractedManifests = _fileSystemAdapter
                .GetFilesOrWaitIfNoneExist(_session.ExtractedInTouchRepositoryManifestsDir, 60, 5000).ToList();

            LogDebug($"Found {extractedManifests.Count} manifest files at {_session.ExtractedInTouchRepositoryManifestsDir}");

            // Select is lazy, so manifest files are deserialized only until the first one whose
            // name equals InTouch, ignoring case, is found.
            var inTouchManifest = extractedManifests
                .Select(manifestPath => _fileSystemAdapter.DeserializeManifestFile(manifestPath))
                .FirstOrDefault(manifest => string.Equals(manifest.Name, "InTouch", System.StringComparison.InvariantCultureIgnoreCase));

            LogDebug("Found " + (inTouchManifest == null ? "0" : "1") + " InTouch manifest files");

            return inTouchManifest;
        }
    }
}
