/*
 * Contract for fetching the remote app catalog, optionally for given channels, and the list of
 * available channels.
 */
using InTouch.DTO;

namespace InTouch.Client.Clients.DataServices;

public interface IInTouchServerClient
{
    Task<RemoteCatalog> GetAvailableApps(IReadOnlyCollection<string> channels);

    Task<RemoteCatalog> GetAvailableApps();

    Task<IReadOnlyCollection<string>> GetAvailableChannels();
}
