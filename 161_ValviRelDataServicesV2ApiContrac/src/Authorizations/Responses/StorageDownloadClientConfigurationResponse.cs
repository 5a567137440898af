/*
 * Download settings: a host type, two base URLs, a token string and a flag for whether that token
 * is needed.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Authorizations.Responses;

public class StorageDownloadClientConfigurationResponse
{
    #region Properties

    public string HostType { get; set; }

    public string FileBaseUrl { get; set; }

    public string PublicFileBaseUrl { get; set; }

    public string Token { get; set; }

    /// <summary>
    /// A bool, so it reads false when the field is absent from the payload.
    /// </summary>
    public bool RequiresToken { get; set; }

    #endregion
}
