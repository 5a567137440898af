/*
 * Adds a certificate file to the machine's TrustedPublisher store by running certutil -addstore
 * with -f, and waits for it to exit. An exception while starting or waiting gives Failed, or
 * Canceled if cancellation happened, and is logged only when not canceled. Otherwise the tool's
 * output and exit code are logged: cancellation gives Canceled, exit code 0 gives Success, and
 * anything else gives Failed.
 */
using System;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services.Tasks
{
    public class InstallCertificateTask : SetupTask, IExecutionTask
    {
        private readonly IProcessAdapter _processAdapter;
        private readonly string _certificatePath;
        private IProcess _process;

        internal InstallCertificateTask(string taskName, IProcessAdapter processAdapter, ILogger logger, string certificatePath, ICancellationSource cancellationSource)
            : base(taskName, logger, cancellationSource)
        {
            _processAdapter = processAdapter;
            _certificatePath = certificatePath;
        }

        protected override void AbortWork()
        {
            _process?.Kill();
        }

        public override (TaskResult, string[]) DoWork()
        {
            return (InstallCertificate(), new string[0]);
        }
        
        private TaskResult InstallCertificate()
        {
            try
            {
                if (CancellationSource.IsCanceled) return TaskResult.Canceled;
                _process = _processAdapter.CreateAndStartProcess(new System.Diagnostics.ProcessStartInfo
                {
                    Arguments = @"-addstore -f ""TrustedPublisher"" """ + _certificatePath + @""" ",
                    FileName = @"certutil",
                    CreateNoWindow = false,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }, null);
                _process?.WaitForExit();
            }
            catch (Exception e)
            {
                if (!CancellationSource.IsCanceled) Logger.Error(e, $"[InstallCertificateTask] Error while installing certificate");
                return CancellationSource.IsCanceled ? TaskResult.Canceled : TaskResult.Failed;
            }

            Logger.Debug($"[InstallCertificateTask] stdOut: " + _process?.GetOutputText());
            Logger.Debug($"[InstallCertificateTask] Process has ended with exit code :" + (_process?.ExitCode.ToString()??"unknown"));
            if (CancellationSource.IsCanceled) return TaskResult.Canceled;
            // A null process leaves ExitCode null, which is not 0, so it counts as Failed.
            return _process?.ExitCode != 0
                ? TaskResult.Failed
                : TaskResult.Success;
        }
    }
}
