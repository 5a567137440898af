/*
 * Resource file with a name, a hash and inline string content, matching ResourceFileRequest.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Catalogs.Responses;

public class ResourceFileResponse
{
    #region Properties

    public string Name { get; set; }

    public string Hash { get; set; }

    public string Content { get; set; }

    #endregion
}
