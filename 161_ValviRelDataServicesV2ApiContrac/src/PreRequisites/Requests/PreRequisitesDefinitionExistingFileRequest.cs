/*
 * Prerequisite definition that identifies its installer file only by a functional hash string, not
 * by a full FileRequest.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Requests;

using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests;

public class PreRequisitesDefinitionExistingFileRequest : PreRequisitesDefinitionBaseRequest
{
    #region Properties

    public string FunctionalHash { get; set; }

    #endregion
}
