/*
 * Extends a manifest file with how its installer runs (arguments, elevation) and how the run is
 * judged: which exit codes are accepted, which call for a restart, and a registry check made of a
 * validation type plus a path, key and value.
 */
using InTouch.DataServicesV2.Api.Contracts.V1.PreRequisites;

namespace InTouch.DataServicesClient.DTOs.Manifests;

/// <summary>
/// An installer run before the app is staged, and how to tell it succeeded.
/// </summary>
public class ManifestPreRequisiteFile : ManifestFile
{
    public string Name { get; set; }
    public PreRequisiteType Type { get; set; }
    public string Description { get; set; }
    public string Version { get; set; }
    public string Args { get; set; }
    /// <summary>
    /// Both exit-code lists start empty, not null.
    /// </summary>
    public int[] AcceptableExitCodes { get; set; } = [];
    public int[] RestartExitCodes { get; set; } = [];
    public bool RequiresElevatedPrivileges { get; set; }
    public RegistryValidationType RegistryValidationType { get; set; }
    public string RegistryPath { get; set; }
    public string RegistryKey { get; set; }
    public string RegistryKeyValue { get; set; }
    public DebugLogType DebugLogType { get; set; }
}
