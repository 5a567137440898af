/*
 * Response item carrying only a plugin name; an empty or null Name is not prevented here.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class AppPluginResponse
{
    #region Properties

    public string Name { get; set; }

    #endregion
}
