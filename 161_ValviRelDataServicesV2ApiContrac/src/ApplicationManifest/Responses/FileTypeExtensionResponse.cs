/*
 * One file extension with its icon and description strings, the same three fields as
 * FileTypeExtensionRequest.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class FileTypeExtensionResponse
{
    #region Properties

    public string Extension { get; set; }
    public string Icon { get; set; }
    public string Description { get; set; }

    #endregion
}
