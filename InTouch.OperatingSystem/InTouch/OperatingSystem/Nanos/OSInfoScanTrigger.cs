using System.Reactive;
using System.Reactive.Linq;
using Flow.Reactive.Services;
using InTouch.OperatingSystem.Services.OSscanner;
using InTouch.OperatingSystem.Streams;

namespace InTouch.OperatingSystem.Nanos;

/// <summary>
/// Scans the OS at start and then every half minute (the user may switch the theme), and
/// updates OSInfo when something changed.
/// </summary>
public class OSInfoScanTrigger(IOSInfoScanner scanner) : TriggerNano<(WinVersion Version, ThemeMode Theme)>
{
    internal static readonly TimeSpan ScanInterval = TimeSpan.FromSeconds(30);

    protected override IObservable<(WinVersion Version, ThemeMode Theme)> Trigger =>
        Observable.Timer(TimeSpan.Zero, ScanInterval)
            .Select(_ => (scanner.ScanWindowsVersion(), scanner.ScanTheme()))
            .DistinctUntilChanged();

    public override IObservable<Unit> Connect() =>
        Trigger.Update(this, ((WinVersion Version, ThemeMode Theme) scan, OSInfo info) =>
        {
            info.Version = scan.Version;
            info.Theme = scan.Theme;
        });
}
