/*
 * Batch wrapper holding several CommitBuildManifestRequest entries in one payload; a null or empty
 * collection is not prevented here.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

using System.Collections.Generic;

public class CommitBuildManifestsRequest
{
    #region Properties

    public IEnumerable<CommitBuildManifestRequest> CommitBuildManifests { get; set; }

    #endregion
}
