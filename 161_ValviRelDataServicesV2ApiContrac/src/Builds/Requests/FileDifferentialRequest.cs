/*
 * Carries a collection of functional hash strings, the same kind of value held in
 * FileRequest.FunctionalHash.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

using System.Collections.Generic;

public class FileDifferentialRequest
{
    #region Properties

    public IEnumerable<string> FunctionalHashes { get; set; }

    #endregion
}
