/*
 * Channel, build version and plugin-name array, the same three fields as GetAppManifestQuery in
 * another namespace.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Requests.Queries;

public class GetAllAppManifestQuery
{
    #region Properties

    public string ChannelName { get; set; }

    public string BuildVersion { get; set; }

    public string[] Plugins { get; set; }

    #endregion
}
