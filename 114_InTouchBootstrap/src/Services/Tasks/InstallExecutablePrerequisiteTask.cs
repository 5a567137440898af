/*
 * Installs one prerequisite by running its installer executable with the prerequisite's arguments
 * from the session temp folder. While the installer runs, a time-based progress ticker reports
 * elapsed seconds against the expected install time. A one-shot timer kills the installer if it
 * runs past 1.5 times that time. The exit code is then mapped to success, restart-required or
 * failure using the prerequisite's code lists, and the prerequisite's name or description is
 * returned as extra data for the error cases.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Tasks.Progress;

namespace InTouch.Bootstrap.Services.Tasks
{
    internal class InstallExecutablePrerequisiteTask : SetupTask, IExecutionTask
    {
        private readonly IProcessAdapter _processAdapter;
        private readonly IInstallSession _session;
        private readonly string _prerequisitePath;
        private readonly Prerequisite _prerequisiteToInstall;
        private IProcess _setupProcess;
        /// <summary>
        /// Set only by the timeout timer, so a kill caused by the timeout can be told apart from an
        /// ordinary exit.
        /// </summary>
        private bool _timedOut;

        internal InstallExecutablePrerequisiteTask(string taskName, IProcessAdapter processAdapter,
            IInstallSession session, ILogger logger, string prerequisitePath, Prerequisite prerequisiteToInstall, ICancellationSource cancellationSource)
            : base(taskName, logger, cancellationSource)
        {
            _processAdapter = processAdapter;
            _session = session;
            _prerequisitePath = prerequisitePath;
            _prerequisiteToInstall = prerequisiteToInstall;
        }

        protected override void AbortWork()
        {
            _setupProcess?.Kill();
        }

        public override (TaskResult, string[]) DoWork()
        {
            var expectedProgressInMs = _prerequisiteToInstall.ExpectedInstallTimeInMs;
            var expectedProgress = new ExpectedTimeProgress(expectedProgressInMs, 500);
            // Milliseconds are divided by 1000 to report seconds, with base 0 and share 100.
            expectedProgress.Tick += (_, args) => RaiseTaskProgressed(new ExpectedTimeProgressEventArgs(args.ElapsedMs / 1000, args.TotalExpectedMs / 1000, 0, 100));
            expectedProgress.StartProgress();
            var results = RunInstallerExecutable(expectedProgressInMs);
            // The ticker stops whatever RunInstallerExecutable returns, because that method
            // catches its own exceptions.
            expectedProgress.EndProgress();
            return results;
        }

        private (TaskResult, string[]) RunInstallerExecutable(int expectedProgressInMs)
        {
            try
            {
                LogDebug($"Will execute prerequisite {_prerequisitePath} with args ({_prerequisiteToInstall.Args})");
                if (CancellationSource.IsCanceled) return (TaskResult.Canceled, Array.Empty<string>());

                var processAndTimer = RunWithTimeout(() => _processAdapter.CreateAndStartProcess(new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    WorkingDirectory = _session.TempFolderPath,
                    Arguments = _prerequisiteToInstall.Args,
                    FileName = _prerequisitePath,
                    WindowStyle = ProcessWindowStyle.Hidden,
                }, null), expectedProgressInMs);

                var timer = processAndTimer.Second;
                _setupProcess = processAndTimer.First;
                _setupProcess?.WaitForExit();
                // Disposing the timer after exit stops a late timeout from firing once the
                // installer has finished.
                timer.Dispose();
                
                // -1 stands in as the exit code when no process was returned.
                var exitCode = _setupProcess?.ExitCode ?? -1;
                LogDebug($"Prerequisite {_prerequisiteToInstall.Filename} install ended with exit code {exitCode}");

                // A timeout is checked before cancellation and the exit code, because the kill it
                // causes leaves an exit code that means nothing.
                if (_timedOut) return (TaskResult.TimeoutOnPrerequisiteInstall, new[] { _prerequisiteToInstall.Name });

                if (CancellationSource.IsCanceled) return (TaskResult.Canceled, Array.Empty<string>());

                // The acceptable codes are checked before the restart codes, so a code in both
                // lists counts as Success.
                if (_prerequisiteToInstall.AcceptableExitCodes.Contains(exitCode))
                    return (TaskResult.Success, Array.Empty<string>());

                return (_prerequisiteToInstall.RestartExitCodes.Contains(exitCode)
                    ? TaskResult.PrerequisiteRequiresRestart
                    : TaskResult.FailedToInstallPrerequisite, new[] { _prerequisiteToInstall.Description });

            }
            catch (Exception e)
            {
                LogDebug($"Unexpected failure while installing Prerequisite {_prerequisiteToInstall.Filename}: {e.Message}");
                return (TaskResult.FailedToInstallPrerequisite, new[] { _prerequisiteToInstall.Name });
            }
        }

        private Tuple<IProcess, Timer> RunWithTimeout(Func<IProcess> func, int expectedProgressInMs)
        {
            var process = func.Invoke();
            var timer = new Timer(_ =>
            {
                _timedOut = true;
                _setupProcess.Kill();
            }, null, TimeSpan.FromMilliseconds(1.5 * expectedProgressInMs), TimeSpan.FromMilliseconds(-1));
            return Tuple.New(process, timer);
        }
    }
}
