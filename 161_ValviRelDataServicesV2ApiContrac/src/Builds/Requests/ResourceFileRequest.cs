/*
 * Named resource with a hash and inline string content, the same fields as ResourceFileResponse.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class ResourceFileRequest
{
    #region Properties

    public string Name { get; set; }

    public string Hash { get; set; }

    public string Content { get; set; }

    #endregion
}
