/*
 * Wraps a single version string in an object; the string is not split into semantic-version parts
 * here.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class BuildVersionResponse
{
    #region Properties

    public string Version { get; set; }

    #endregion
}
