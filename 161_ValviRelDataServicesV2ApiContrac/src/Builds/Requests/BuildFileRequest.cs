/*
 * Adds a name and an install path to the hash, version and size fields inherited from FileRequest.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class BuildFileRequest : FileRequest
{
    #region Properties

    public string Name { get; set; }

    public string InstallPath { get; set; }

    #endregion
}
