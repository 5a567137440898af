/*
 * Works out the machine's last boot time once, when the object is constructed.
 */
using System.Diagnostics.CodeAnalysis;

namespace InTouch.Sqlite.Services;

[ExcludeFromCodeCoverage]
internal class SystemDetailsProvider : ISystemDetails
{
    private DateTimeOffset LastRebootDate { get; }
    public SystemDetailsProvider()
    {
        // TickCount64 is milliseconds since system start; for example, 7,200,000 ms now gives a
        // boot two hours ago.
        var lastUpTime = TimeSpan.FromMilliseconds(Environment.TickCount64);
        var lastRebootDate = DateTimeOffset.UtcNow.Subtract(lastUpTime);
        LastRebootDate = lastRebootDate;
    }

    public DateTimeOffset LastReboot() => LastRebootDate;
}
