/*
 * Describes one file in a manifest: its name, destination path, two hash strings and a byte size.
 * ApplicationManifestResponse uses it for dependencies, plugins and post-install files, and
 * PreRequisitesDefinitionResponse extends it.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class ApplicationFileDependencyResponse
{
    #region Properties

    public string FileName { get; set; }
    public string DestinationPath { get; set; }
    public string FileHash { get; set; }
    public string FunctionalHash { get; set; }
    /// <summary>
    /// A long holds sizes beyond the int limit of 2,147,483,647 bytes; for example, a 3 GB file is
    /// 3,221,225,472 bytes.
    /// </summary>
    public long FileSize { get; set; } 

    #endregion
}
