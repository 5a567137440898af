/*
 * Full manifest for one application build. It carries name, channel and version strings, licensing
 * strings, related apps, launch path and arguments, and nested collections for fonts, shortcuts,
 * file associations, resources, firewall rules, file dependencies, plugins, prerequisites and
 * post-install files. The collections are plain IEnumerable properties with no initializer, so any
 * of them is null when a serializer leaves it unset. Plugins uses the file-dependency shape, so
 * plugin files appear as one flat list and are not grouped by plugin name.
 */
namespace InTouch.DataServicesV2.Api.Contracts.V1.ApplicationManifest.Responses;

using System.Collections.Generic;
using Catalogs.Responses;
using PreRequisites.Responses;

public class ApplicationManifestResponse
{
    #region Properties

    public string Name { get; set; }

    public string Channel { get; set; }

    public string Version { get; set; }

    public string CommercialVersion { get; set; }
    
    public string SalesForceProductVersion { get; set; }

    public IEnumerable<string> Licenses { get; set; }

    public IEnumerable<RelatedApplicationResponse> RelatedApps { get; set; }

    public string Type { get; set; }

    /// <summary>
    /// A free-form string-to-string map. Keys use Dictionary's default ordinal, case-sensitive
    /// comparison.
    /// </summary>
    public Dictionary<string, string> Properties { get; set; }

    public string ExecutablePath { get; set; }

    public string ExecutableArgs { get; set; }

    public IEnumerable<FacesResponse> Fonts { get; set; }

    public IEnumerable<ShortcutResponse> Shortcuts { get; set; }
    
    public IEnumerable<FileAssociationExtendedResponse> FileAssociations { get; set; }
    
    public IEnumerable<ResourceFileResponse> Resources { get; set; }
    
    public IEnumerable<FirewallRuleResponse> FirewallRules { get; set; }

    public IEnumerable<ApplicationFileDependencyResponse> Dependencies { get; set; }

    public IEnumerable<ApplicationFileDependencyResponse> Plugins { get; set; }

    public IEnumerable<PreRequisitesDefinitionResponse> PreRequisites { get; set; }

    public IEnumerable<ApplicationFileDependencyResponse> PostInstall { get; set; }

    #endregion
}
