/*
 * Carries one string collection, FilesNotStored, which is null unless set.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Responses;

using System.Collections.Generic;

public class FileDifferentialResponse
{
    #region Properties

    public IEnumerable<string> FilesNotStored { get; set; }

    #endregion
}
