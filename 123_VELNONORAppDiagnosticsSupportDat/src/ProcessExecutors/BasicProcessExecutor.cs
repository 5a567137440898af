/*
 * Runs one external command with the configured name and arguments, without a shell or window, and
 * blocks until it exits. The constructor builds the process and registers Close with the
 * configuration's token, so cancelling the token kills a running command. Execute then returns the
 * configured result path, but this class writes nothing to that path itself.
 */
using VELNONOR.AppDiagnostics.SupportData.Infrastructure;
using System.Diagnostics;

namespace VELNONOR.AppDiagnostics.SupportData.Files.ProcessExecutors
{
    internal class BasicProcessExecutor : IExecuteProcess
    {
        private readonly Process _process;
        private readonly ProcessConfiguration _configuration;

        public BasicProcessExecutor(ProcessConfiguration configuration)
        {
            _configuration = configuration;
            _process = new Process()
            {
                StartInfo = new ProcessStartInfo(configuration.CommandName, configuration.CommandArguments)
            };
            // If the token is already cancelled, Register runs Close at once, before anything has
            // started.
            _configuration.Token.Register(Close);
        }

        public ProcessStartInfo StartInfo => _process.StartInfo;

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string Execute()
        {
            // These are set here rather than in the constructor, so they win over any edits made
            // through StartInfo.
            _process.StartInfo.CreateNoWindow = true;
            _process.StartInfo.UseShellExecute = false;
            _process.Start();
            _process.WaitForExit();
            return _configuration.ResultFilePath;
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void Close()
        {
            // HasExited throws for a process that was never started, so cancelling before Execute
            // has nothing to kill.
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
