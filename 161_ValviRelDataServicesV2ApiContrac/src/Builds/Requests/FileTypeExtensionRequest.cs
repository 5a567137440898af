/*
 * One extension with its icon and description, matching FileTypeExtensionResponse field for field.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class FileTypeExtensionRequest
{
    #region Properties

    public string Extension { get; set; }
    public string Icon { get; set; }
    public string Description { get; set; }

    #endregion
}
