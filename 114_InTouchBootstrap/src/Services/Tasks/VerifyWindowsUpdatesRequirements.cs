/*
 * Fails the acquisition check when Windows reports a pending reboot.
 */
using Velnonor.Logging;
using InTouch.Bootstrap.Services.Adapters;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services.Tasks;

internal class VerifyWindowsUpdatesRequirements : SetupTask, IAcquisitionTask
{
    private readonly IWindowsUpdatesAdapter _windowsUpdatesAdapter;

    internal VerifyWindowsUpdatesRequirements(ILogger logger, ICancellationSource cancellationSource, IWindowsUpdatesAdapter windowsUpdatesAdapter)
        : base("Check For Pending Windows Updates", logger, cancellationSource)

    {
        _windowsUpdatesAdapter = windowsUpdatesAdapter;
    }

    protected override void AbortWork() { }

    public override (TaskResult, string[]) DoWork()
    {
        var isRebootPending = _windowsUpdatesAdapter.RebootPending();
        // Cancellation takes precedence: a canceled task reports Canceled even when a reboot is
        // pending.
        return (CancellationSource.IsCanceled ? TaskResult.Canceled : isRebootPending ? TaskResult.WindowsUpdatesRequiresRestart : TaskResult.Success, Array.Empty<string>());
    }
}
