/*
 * Extracts an archive into a directory by running the bundled 7zr.exe tool as a hidden child
 * process. Before the tool starts, the target directory is made empty. Standard output is read
 * line by line: lines that begin with a percentage update the reported progress, and every line is
 * kept for a debug log. The result depends on cancellation first and then on the tool's exit code.
 */
using System;
using System.Diagnostics;
using System.Text;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class ExtractZipTask : SetupTask, IAcquisitionTask, IExecutionTask
    {
        private readonly IProcessAdapter _processAdapter;
        private readonly string _filePathToExtractableZip;
        private readonly string _pathToExtractTo;
        private readonly IFileSystemAdapter _fileSystemAdapter;
        private readonly IAssetsAdapter _assetsAdapter;
        private IProcess _process;
        /// <summary>
        /// Last percentage parsed from the tool's output, from 0 to 100.
        /// </summary>
        private int _currentExtractionPercentage;
        private readonly StringBuilder _extractionOutput;

        public ExtractZipTask(string taskName, ILogger logger, IProcessAdapter processAdapter, IFileSystemAdapter fileSystemAdapter, IAssetsAdapter assetsAdapter, string filePathToExtractableZip, string pathToExtractTo, ICancellationSource cancellationSource) : base(taskName, logger, cancellationSource)
        {
            _processAdapter = processAdapter;
            _filePathToExtractableZip = filePathToExtractableZip;
            _pathToExtractTo = pathToExtractTo;
            _fileSystemAdapter = fileSystemAdapter;
            _assetsAdapter = assetsAdapter;
            _extractionOutput = new StringBuilder();
        }

        protected override void AbortWork()
        {
            // Killing the process makes WaitForExit in ExtractFiles return, and the cancellation
            // check after it then yields Canceled.
            _process?.Kill();
        }

        public override (TaskResult, string[]) DoWork()
        {
            return (ExtractFiles(), Array.Empty<string>());
        }

        private TaskResult ExtractFiles()
        {
            // The target is emptied first, so files from an earlier run cannot mix with this
            // extraction.
            _fileSystemAdapter.EnsureEmptyDirectoryExists(_pathToExtractTo);
            if (CancellationSource.IsCanceled) return TaskResult.Canceled;

            var thirdPartyToolsPath = _assetsAdapter.GetPath("7zr.exe");

            LogDebug($"RunningWizard - Extracting from '{_filePathToExtractableZip}' to '{_pathToExtractTo}'");
            
            if (!_fileSystemAdapter.FileExists(thirdPartyToolsPath.FullName))
            {
                LogError($"Can't find tool file {thirdPartyToolsPath.FullName}");
                return TaskResult.Failed;
            }

            _process = _processAdapter.CreateAndStartProcess(new ProcessStartInfo
            {
                CreateNoWindow = true,
                Arguments = $"x \"{_filePathToExtractableZip}\" -o\"{_pathToExtractTo}\" -bsp1",
                FileName = thirdPartyToolsPath.FullName,
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            }, (_, args) =>
            {
                if (!InterpretProcessOutput(args)) return;

                // Progress is sent as a percentage of 100 with base 0 and share 100. A
                // CompositeTask parent rescales it to its own share.
                RaiseTaskProgressed(
                    new ProgressEventArgs(
                        ProgressType.Percent,
                        _currentExtractionPercentage,
                        100,
                        0,
                        100));
            });
            _process?.WaitForExit();
            LogDebug($"RunningWizard extracted [{_process?.ExitCode}], output: \n{_extractionOutput}");
            if (CancellationSource.IsCanceled) return TaskResult.Canceled;
            // A null process also counts as failure, because null != 0.
            if (_process?.ExitCode != 0) return TaskResult.Failed;

            return TaskResult.Success;
        }

        private bool InterpretProcessOutput(DataReceivedEventArgs args)
        {
            _extractionOutput.AppendLine(args.Data);
            // A line like " 45% 12 - file" splits into " 45" and " 12 - file", and int.TryParse
            // accepts the leading space, so 45 is used. A bare "45%" leaves one part and is
            // skipped.
            var outputParts = args?.Data?.Split(new[] {'%'}, StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
            if (outputParts.Length < 2) return false;
            if (!int.TryParse(outputParts[0], out var progress)) return false;

            _currentExtractionPercentage = progress;
            return true;
        }
    }
}
