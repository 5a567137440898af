/*
 * Observable scan producing upgrade codes, each paired with a read-only collection of string
 * values.
 */
namespace InTouch.Bootstrap.Services.Win32Registry.InstallShieldScanner;

public interface IInstallShieldScanner
{
    IObservable<(string upgradeCode, IReadOnlyCollection<string> values)> Scan { get; }
}
