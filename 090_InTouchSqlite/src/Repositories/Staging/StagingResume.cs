/*
 * Holds read-only staging details for one application: version, channel, product version,
 * executable, properties, status and related applications. The short constructor sets Exe to an
 * empty string and gives empty properties and related-app collections. The extension parses the
 * version string into a semantic version on each call.
 */
using System.Collections.Generic;
using InTouch.Domain;
using Semver;

namespace InTouch.Sqlite.Repositories.Staging;

public class StagingResume
{
    public StagingResume(string app, string version, string channel, string salesForceProductVersion, string exe,
        IDictionary<string, string> properties, StageStatus status, IEnumerable<string> relatedApps)
    {
        App = app;
        Version = version;
        Channel = channel;
        SalesForceProductVersion = salesForceProductVersion;
        Exe = exe;
        // The caller's dictionary and sequence are stored by reference, so later changes made by
        // the caller show through these properties.
        Properties = properties;
        Status = status;
        RelatedApps = relatedApps;
    }

    public StagingResume(string app, string version, string channel, string salesForceProductVersion, StageStatus status) : this(app, version, channel, salesForceProductVersion, string.Empty, new Dictionary<string, string>(), status, new List<string>())
    {
    }

    public string App { get; }
    public string Version { get; }
    public string Channel { get; }
    public string SalesForceProductVersion { get; }
    public string Exe { get; }
    public IDictionary<string, string> Properties { get; }
    public StageStatus Status { get; }
    public IEnumerable<string> RelatedApps { get; }
}

public static class StagingResumeExtensions
{
    /// <summary>
    /// SemVersionStyles.Any accepts lenient version forms. Parse still throws on a string it cannot
    /// read, so a malformed Version fails here.
    /// </summary>
    public static SemVersion Version(this StagingResume record) => SemVersion.Parse(record.Version, SemVersionStyles.Any);
}
