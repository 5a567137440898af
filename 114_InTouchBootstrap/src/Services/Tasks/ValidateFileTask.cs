/*
 * Checks that a file exists and that its checksum matches the expected value. A missing file gives
 * FailedFileNotFound and a wrong checksum gives FailedFileInvalid, each with an error log. Full
 * progress, 100 of 100 bytes with base 0 and share 100, is reported only when the file is valid.
 */
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.PrerequisiteChecks;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class ValidateFileTask : SetupTask, IAcquisitionTask
    {
        private readonly IFileSystemAdapter _fileSystemAdapter;
        private readonly IVerifyChecksums _checksumVerifier;
        private readonly string _filePath;
        private readonly string _expectedChecksum;

        internal ValidateFileTask(string taskName, ILogger logger, IFileSystemAdapter fileSystemAdapter, IVerifyChecksums checksumVerifier, string filePath, string expectedChecksum, ICancellationSource cancellationSource) : base(taskName, logger, cancellationSource)
        {
            _fileSystemAdapter = fileSystemAdapter;
            _checksumVerifier = checksumVerifier;
            _filePath = filePath;
            _expectedChecksum = expectedChecksum;
        }

        protected override void AbortWork()
        {
        }
        
        public override (TaskResult, string[]) DoWork()
        {
            // The existence check comes first, so a missing file is reported as not found rather
            // than as invalid.
            if (!_fileSystemAdapter.FileExists(_filePath))
            {
                LogError("File " + _filePath + " not found.");
                return (TaskResult.FailedFileNotFound, new string[0]);
            }
            
            // The extra output of IsValidFile is discarded; only the true or false answer is used.
            if (!_checksumVerifier.IsValidFile(_filePath, _expectedChecksum, out _)) 
            {
                LogError("File " + _filePath + " exists but checksum does not match.");
                return (TaskResult.FailedFileInvalid, new string[0]);
            }

            LogDebug("File " + _filePath + " found and checksum is right");
            RaiseTaskProgressed(new BytesAcquiredProgressEventArgs(100, 100, 0, 100));

            return (TaskResult.Success, new string[0]);
        }
    }
}
