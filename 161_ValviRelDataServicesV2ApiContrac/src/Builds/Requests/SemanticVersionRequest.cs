/*
 * Version in four string parts. For example, 2.5.1-beta could be sent as "2", "5", "1" and "beta".
 * No numeric parsing happens here.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class SemanticVersionRequest
{
    #region Properties

    public string MajorVersion { get; set; }

    public string MinorVersion { get; set; }

    public string PatchVersion { get; set; }

    public string PreReleaseTokenVersion { get; set; }

    #endregion
}
