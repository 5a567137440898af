/*
 * Supplies the time of the last system reboot as a DateTimeOffset.
 */
namespace InTouch.Sqlite.Services;

public interface ISystemDetails
{
    DateTimeOffset LastReboot();
}
