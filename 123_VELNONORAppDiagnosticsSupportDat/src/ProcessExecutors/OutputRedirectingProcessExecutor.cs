/*
 * Runs one external command and saves everything it writes to standard output into the configured
 * result file, then returns that file's path. Output redirection without a shell is set from
 * construction on. The constructor ties Close to the configuration's token, so cancellation kills
 * a running command.
 */
using VELNONOR.AppDiagnostics.SupportData.Infrastructure;
using System.Diagnostics;
using System.IO;

namespace VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors
{
    internal class OutputRedirectingProcessExecutor : IExecuteProcess
    {
        private readonly ProcessConfiguration _configuration;
        private readonly Process _process;

        public OutputRedirectingProcessExecutor(ProcessConfiguration configuration)
        {
            _configuration = configuration;
            _process = new Process()
            {
                StartInfo = new ProcessStartInfo()
                {
                    FileName = configuration.CommandName,
                    Arguments = configuration.CommandArguments,
                    RedirectStandardOutput = true,
                    UseShellExecute = false
                }
            };
            // Register invokes Close immediately when the token is already cancelled.
            _configuration.Token.Register(Close);
        }

        public ProcessStartInfo StartInfo => _process.StartInfo;

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string Execute()
        {
            _process.StartInfo.CreateNoWindow = true;
            _process.Start();
            // Standard output is read to its end before WaitForExit so the child never stalls on a
            // full pipe. The whole output is held in memory as one string, and WriteAllText then
            // creates or overwrites the result file.
            File.WriteAllText(_configuration.ResultFilePath, _process.StandardOutput.ReadToEnd());

            // Makes sure the process has ended before the path is handed back.
            _process.WaitForExit();
            return _configuration.ResultFilePath;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void Close()
        {
            // HasExited throws for a process that was never started; cancelling before Execute
            // therefore has nothing to kill and is ignored here.
            try
            {
                if (!_process.HasExited)
                    _process.Kill();
            }
            catch (System.InvalidOperationException)
            {
            }
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected virtual void Dispose(bool disposing) =>
            _process.Dispose();
    }
}
