/*
 * Starts processes from a ProcessStartInfo, optionally streaming output to a handler, and kills
 * running InTouch UI instances.
 */
using System.Diagnostics;

namespace InTouch.Bootstrap.Services.Adapters
{
    public interface IProcessAdapter
    {
        IProcess CreateAndStartProcess(ProcessStartInfo processStartInfo, DataReceivedEventHandler? outputHandler = null);
        void KillRunningInTouchUiInstances();
    }
}
