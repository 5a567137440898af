/*
 * Holds the lists that one staged version carries, each starting empty. DistinctFiles joins the
 * four file lists in the order Dependencies, Plugins, PreRequisites, PostInstall, treating a null
 * list as empty, and keeps the first entry for each FileHash. For example, if a dependency and a
 * plugin share hash h, only the dependency entry remains.
 */
namespace InTouch.DataServicesClient.DTOs.Manifests;

/// <summary>
/// Everything one version of an app brings: its files, fonts, prerequisites, related apps,
/// resources, shortcuts, file associations, firewall rules and properties.
/// </summary>
public class Manifest
{
    public string Name { get; set; }
    public string Channel { get; set; }
    public string FullVersionName { get; set; }
    public string CommercialVersion { get; set; }
    public string SalesForceProductVersion { get; set; }
    public string Type { get; set; }
    public string ExecutablePath { get; set; }
    public string ExecutableArgs { get; set; }
    public IEnumerable<string> Licenses { get; set; } = new List<string>();
    public IEnumerable<RelatedApp> RelatedApps { get; set; } = new List<RelatedApp>();
    public Dictionary<string, string> Properties { get; set; } = new();
    public IEnumerable<Font> Fonts { get; set; } = new List<Font>();
    public IEnumerable<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();
    public IEnumerable<FileAssociation> FileAssociations { get; set; } = new List<FileAssociation>();
    public IEnumerable<ResourceFile> Resources { get; set; } = new List<ResourceFile>();
    public IEnumerable<FirewallRule> FirewallRules { get; set; } = new List<FirewallRule>();
    public IEnumerable<ManifestFile> Dependencies { get; set; } = new List<ManifestFile>();
    public IEnumerable<ManifestFile> Plugins { get; set; } = new List<ManifestFile>();
    /// <summary>
    /// Prerequisites are ManifestFile subclasses, so they join DistinctFiles too. If one shares a
    /// hash with an earlier dependency or plugin, the earlier entry is the one kept.
    /// </summary>
    public IEnumerable<ManifestPreRequisiteFile> PreRequisites { get; set; } = new List<ManifestPreRequisiteFile>();
    public IEnumerable<ManifestFile> PostInstall { get; set; } = new List<ManifestFile>();

    /// <summary>
    /// The app's files, plugins, prerequisites and post-install files, each hash once.
    /// </summary>
    public IEnumerable<ManifestFile> DistinctFiles =>
        (Dependencies ?? []).Concat(Plugins ?? []).Concat(PreRequisites ?? []).Concat(PostInstall ?? [])
            .GroupBy(file => file.FileHash).Select(group => group.First());

    /// <summary>
    /// Virtual, so a derived type can change the label. Name A, version 1.2.0 and channel beta give
    /// "A | 1.2.0 | beta"; a null member shows as empty text.
    /// </summary>
    public virtual string LogDescription => $"{Name} | {FullVersionName} | {Channel}";
}
