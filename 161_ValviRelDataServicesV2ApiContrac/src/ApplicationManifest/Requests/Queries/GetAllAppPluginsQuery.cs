/*
 * Query parameters naming a channel and a build version, both plain strings that are not parsed or
 * checked here.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests.Queries;

public class GetAllAppPluginsQuery
{
    #region Properties

    public string ChannelName { get; set; }

    public string BuildVersion { get; set; }

    #endregion
}
