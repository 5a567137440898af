/*
 * Starts operating system processes and exposes them through IProcess wrappers that share the
 * injected process manager, so kills go through that manager rather than Process itself.
 */
using System.Diagnostics;

namespace InTouch.Bootstrap.Services.Adapters;

public class ProcessAdapter : IProcessAdapter
{
    private readonly IProcessManager _processManager;

    public ProcessAdapter(IProcessManager processManager)
    {
        _processManager = processManager;
    }

    public IProcess CreateAndStartProcess(ProcessStartInfo processStartInfo, DataReceivedEventHandler? outputHandler = null)
    {
        var process = new Process { StartInfo = processStartInfo };

        // The handler is attached before Start and line reading begins only after it, because
        // BeginOutputReadLine needs a started process with redirected output.
        if (outputHandler != null)
        {
            process.OutputDataReceived += outputHandler;
        }

        process.Start();

        if (outputHandler != null)
        {
            process.BeginOutputReadLine();
        }

        return new ProcessWrapper(process, _processManager);
    }

    public void KillRunningInTouchUiInstances()
    {
        _processManager.KillAllRunningProcessesByName("InTouch.App.exe");
    }
}

internal class ProcessWrapper : IProcess
{
    private readonly Process _process;
    private readonly IProcessManager _processManager;

    public ProcessWrapper(Process process, IProcessManager processManager)
    {
        _process = process;
        _processManager = processManager;
    }

    public void WaitForExit()
    {
        _process.WaitForExit();
    }

    public int ExitCode
    {
        get { return _process.ExitCode; }
    }

    /// <summary>
    /// Reads synchronously to the end. It cannot be combined with an output handler, because mixing
    /// synchronous and asynchronous reads of one stream throws.
    /// </summary>
    public string GetOutputText()
    {
        return _process.StandardOutput.ReadToEnd();
    }

    public void Kill()
    {
        // Skips processes that have already exited and passes true to the manager for the kill.
        if (!_process.HasExited)
        {
            _processManager.KillProcessById(_process.Id, true);
        }
    }
}
