/*
 * Wraps IDataServicesClient to fetch remote app catalogs and channel lists, logging each outcome
 * through LogService. The parameterless GetAvailableApps delegates with the single channel
 * "Stable". GetAvailableChannels derives a profile string from the application environment before
 * asking for channels, and replaces a null result with an empty array. Catalog results are
 * returned as they are, including null.
 */
using InTouch.Conventions;
using InTouch.DataServicesClient.Client;
using InTouch.DTO;
using InTouch.Logging;
using GDPR.Core;
using Velnonor.Logging;

namespace InTouch.Client.Clients.DataServices;

internal class InTouchServerClient(
    IDataServicesClient dataServicesClient,
    IApplicationEnvironment applicationEnvironment,
    ILogger logger)
    : IInTouchServerClient
{
    private readonly IDataServicesClient _dataServicesClient = dataServicesClient;
    private readonly IApplicationEnvironment _applicationEnvironment = applicationEnvironment;
    private readonly ILogger _logger = logger;

    public async Task<RemoteCatalog> GetAvailableApps()
        => await GetAvailableApps(new[] { "Stable" });

    public async Task<RemoteCatalog> GetAvailableApps(IReadOnlyCollection<string> channels)
    {
        var catalog = await _dataServicesClient.GetAppsCatalog(channels);
        // The channel list is only read for the failure message, for example "Stable, Beta".
        var message = catalog == null ? "Could not retrieve catalog from server for the following channels: " + string.Join(", ", channels)
            : $"Catalog retrieved from server with '{catalog.Count}' applications";
        _logger.LogService(message, nameof(InTouchServerClient));
        return catalog;
    }

    public async Task<IReadOnlyCollection<string>> GetAvailableChannels()
    {
        // Development mode takes precedence over the profile: Internal in development gives
        // "development", Internal outside development gives "internal", and any other profile
        // outside development gives an empty string.
        var userProfile = (_applicationEnvironment.Profile, _applicationEnvironment.InDevelopment) switch
        {
            (_, true) => "development",
            (InTouchProfile.Internal, false) => "internal",
            _ => string.Empty,
        };

        var channels = await _dataServicesClient.GetChannelsCatalog(userProfile);
        var message = channels == null ? "Could not retrieve channels list form inTouch server for the '" + userProfile + "' profile" : "Channels list retrieved for '" + userProfile + "' profile with values: " + string.Join(", ", channels);
        _logger.LogService(message, nameof(InTouchServerClient));
        return channels ?? Array.Empty<string>();
    }
}
