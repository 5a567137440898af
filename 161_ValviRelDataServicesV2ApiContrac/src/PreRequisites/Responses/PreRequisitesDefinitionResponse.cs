/*
 * Prerequisite definition as returned in a manifest. It inherits the file name, destination path,
 * hashes and size from ApplicationFileDependencyResponse and adds the same definition fields as
 * PreRequisitesDefinitionBaseRequest.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites.Responses;

using InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

public class PreRequisitesDefinitionResponse : ApplicationFileDependencyResponse
{
    #region Properties

    /// <summary>
    /// This Name is separate from the inherited FileName, so a definition name and its file name
    /// can differ.
    /// </summary>
    public string Name { get; set; }

    public PreRequisiteType Type { get; set; }

    public string Description { get; set; }

    public string Version { get; set; }

    public string Args { get; set; }

    public int[] AcceptableExitCodes { get; set; }

    public int[] RestartExitCodes { get; set; }

    public bool RequiresElevatedPrivileges { get; set; }

    public RegistryValidationType RegistryValidationType { get; set; }

    public string RegistryPath { get; set; }

    public string RegistryKey { get; set; }

    public string RegistryKeyValue { get; set; }

    public DebugLogType DebugLogType { get; set; }

    #endregion
}
