/*
 * Query identifying a build by application name, version and commit SHA.
 * CommitBuildManifestRequest carries the same three values, though here the version is a single
 * string.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests.Queries;

public class VerifyBuildQuery
{
    #region Properties

    public string ApplicationName { get; set; }

    public string BuildVersion { get; set; }

    public string CommitSha { get; set; }

    #endregion
}
