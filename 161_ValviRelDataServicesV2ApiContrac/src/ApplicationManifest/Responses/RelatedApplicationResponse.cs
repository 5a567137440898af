/*
 * Names a related application with one version string and a channel, where
 * RelatedApplicationRequest splits the version into four parts.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class RelatedApplicationResponse
{
    #region Properties

    public string Name { get; set; }

    public string Version { get; set; }

    public string Channel { get; set; }

    #endregion
}
