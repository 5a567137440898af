/*
 * Checks whether any app selected in the bundle still has a deprecated InstallShield setup. It
 * runs the scanner's observable, keeps only entries whose first item names a selected app, and
 * blocks until the sequence completes. The task is Canceled if cancellation was requested, Success
 * if nothing was found, and DeprecatedSetupInstalled otherwise.
 */
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Velnonor.Logging;
using InTouch.Bootstrap.Services.InstallSession;
using InTouch.Bootstrap.Services.Win32Registry.InstallShieldScanner;

namespace InTouch.Bootstrap.Services.Tasks;

internal class VerifyDeprecatedSetupsInstalled : SetupTask, IAcquisitionTask
{
    private readonly IInstallSession _session;
    private readonly IInstallShieldScanner _installShieldScanner;

    public VerifyDeprecatedSetupsInstalled(ILogger logger, IInstallSession session, IInstallShieldScanner installShieldScanner, ICancellationSource cancellationSource)
        : base("Check For Deprecated Setups Installed", logger, cancellationSource)
    {
        _session = session;
        _installShieldScanner = installShieldScanner;
    }

    protected override void AbortWork() { }

    public override (TaskResult, string[]) DoWork()
    {
        // Only the last matching entry's second item is checked. An empty sequence yields null,
        // which counts as Success. Reading .Result blocks the calling thread until the scan
        // completes.
        var deprecatedSetups = _installShieldScanner.Scan
            .Where(s => _session.BundleSelectedApps.Contains(s.Item1, StringComparer.InvariantCultureIgnoreCase))
            .Select(s => s.Item2)
            .LastOrDefaultAsync()
            .ToTask()
            .Result;
        return (CancellationSource.IsCanceled ? TaskResult.Canceled : deprecatedSetups == null || !deprecatedSetups.Any() ? TaskResult.Success : TaskResult.DeprecatedSetupInstalled, Array.Empty<string>());
    }
}
