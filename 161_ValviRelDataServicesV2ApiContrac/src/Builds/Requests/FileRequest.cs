/*
 * Base file description with a content hash, a functional hash, a semantic version and a byte
 * size. BuildFileRequest extends it, and PreRequisitesDefinitionForNewFileRequest embeds it.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Requests;

public class FileRequest
{
    #region Properties

    public string Hash { get; set; }

    public string FunctionalHash { get; set; }

    public SemanticVersionRequest Version { get; set; }

    public long FileSize { get; set; } 

    #endregion
}
