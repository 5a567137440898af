/*
 * ScheduleReboot takes the language, mode, selected apps, reboot page, quiet flag and GDPR choice.
 * Reboot settings load as nullable RebootDetails and can be cleared or checked against a scheduled
 * time.
 */
using GDPR.Ux;
using InTouch.Bootstrap.Services.InstallSession;

namespace InTouch.Bootstrap.Services.Win32Registry
{
    public interface IRebootManager
    {
        void ScheduleReboot(int languageLcid, SetupMode mode, IReadOnlyCollection<string> selectedApps, int rebootPage, bool quiet, GDPRResult gdprOption);
        RebootDetails? TryLoadRebootSettings();
        bool ClearRebootSettings();
        bool IsExpectingReboot(DateTimeOffset scheduledAt);
        bool IsPreviousUninstallExpectingReboot { get; }
    }
}
