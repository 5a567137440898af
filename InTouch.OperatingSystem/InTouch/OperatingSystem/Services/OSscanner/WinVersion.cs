/*
 * Windows releases a scan can report; Unknown is the default value.
 */
namespace InTouch.OperatingSystem.Services.OSscanner;

public enum WinVersion
{
    Unknown,
    Xp,
    Vista,
    Seven,
    Eight,
    Ten,
    Eleven
}
