/*
 * Query holding a channel name, a build version string and an array of plugin names. None of these
 * values is validated or parsed here.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests.Queries;

public class GetAppManifestQuery
{
    #region Properties

    public string ChannelName { get; set; }

    public string BuildVersion { get; set; }

    public string[] Plugins { get; set; }

    #endregion
}
