/*
 * Contract for syncing refresh status and refreshing InTouch, each returning a bool.
 */
namespace InTouch.Client.Clients.RefreshInTouch;

public interface IRefreshInTouchClient
{
    Task<bool> SyncRefreshInTouchStatus();

    Task<bool> RefreshInTouch();
}
