/*
 * Prerequisite definition that embeds a full FileRequest for its installer file, with hash,
 * functional hash, version and size.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Requests;

using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests;
using InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

public class PreRequisitesDefinitionForNewFileRequest : PreRequisitesDefinitionBaseRequest
{
    #region Properties

    public FileRequest File { get; set; }

    #endregion
}
