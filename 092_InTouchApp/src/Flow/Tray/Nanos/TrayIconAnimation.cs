/*
 * The tray animation modes: no frames, one fixed frame, or looping frames.
 */
namespace InTouch.App.Flow.Tray.Nanos
{
    internal enum TrayIconAnimation { Empty, Set, Linear }
}
