/*
 * Related-app reference with the version split into major, minor, patch and pre-release strings,
 * plus a channel; RelatedApplicationResponse holds a single Version string instead.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class RelatedApplicationRequest
{
    #region Properties

    public string Name { get; set; }

    public string MajorBuildVersion { get; set; }

    public string MinorBuildVersion { get; set; }

    public string PatchBuildVersion { get; set; }

    public string PreReleaseTokenBuildVersion { get; set; }

    public string Channel { get; set; }

    #endregion
}
