using Flow.Reactive.Streams.Persisted;
using InTouch.OperatingSystem.Services.OSscanner;

namespace InTouch.OperatingSystem.Streams;

/// <summary>
/// The Windows version and theme as last scanned.
/// </summary>
public class OSInfo : PersistedStreamData
{
    public WinVersion Version { get; set; }

    public ThemeMode Theme { get; set; }
}

/// <summary>
/// Public, so the nanos of the other modules (tray, task scheduling) can read it.
/// </summary>
public class OSInfoStream : PersistedStream<OSInfo>
{
    public override OSInfo InitialState => new() { Version = WinVersion.Unknown, Theme = ThemeMode.Unknown };

    public override bool Public => true;
}
