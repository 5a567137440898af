/*
 * Describes one build to commit. It carries application identity and launch details, a
 * SemanticVersionRequest version, licensing and source-control strings, and collections of files,
 * resources, shortcuts, related apps, plugins, post-install files, file associations and firewall
 * rules. Prerequisites and fonts are sent as plain strings, while ApplicationManifestResponse
 * returns them as full objects.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.Builds.Requests;

using System.Collections.Generic;

public class CommitBuildManifestRequest
{
    #region Properties

    public string ApplicationName { get; set; }

    public string ApplicationExe { get; set; }

    public string ApplicationArgs { get; set; }

    public string ApplicationType { get; set; }

    public SemanticVersionRequest BuildVersion { get; set; }

    public Dictionary<string, string> ApplicationProperties { get; set; }

    public string CommercialVersion { get; set; }

    public string SalesForceProductVersion { get; set; }

    public IEnumerable<string> Licenses { get; set; }

    public string CommitSha { get; set; }

    public string Branch { get; set; }

    public IEnumerable<string> PreRequisites { get; set; }

    public IEnumerable<string> Fonts { get; set; }

    public IEnumerable<ResourceFileRequest> Resources { get; set; }

    public IEnumerable<ShortcutRequest> Shortcuts { get; set; }

    public IEnumerable<BuildFileRequest> Files { get; set; }

    public IEnumerable<RelatedApplicationRequest> RelatedApps { get; set; }

    /// <summary>
    /// Each plugin groups its own BuildFileRequest list under a name.
    /// </summary>
    public IEnumerable<PluginRequest> ExportedPlugins { get; set; }

    public IEnumerable<BuildFileRequest> PostInstall { get; set; }
    
    public IEnumerable<FileAssociationExtendedRequest> FileAssociations { get; set; }
    
    public IEnumerable<FirewallRuleRequest> FirewallRules { get; set; }

    #endregion
}
