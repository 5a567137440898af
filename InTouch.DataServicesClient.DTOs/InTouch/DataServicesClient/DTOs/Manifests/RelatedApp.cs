/*
 * Holds a required app's channel and version split into parts. SetVersion parses a version string
 * into those parts, and FullVersionName joins them back.
 */
using Semver;

namespace InTouch.DataServicesClient.DTOs.Manifests;

/// <summary>
/// An app this one needs, at least at the version its parts give.
/// </summary>
public class RelatedApp
{
    public string Name { get; set; }
    public string Channel { get; set; }
    public int MajorBuildVersion { get; set; }
    public int MinorBuildVersion { get; set; }
    public int PatchBuildVersion { get; set; }
    public string PreReleaseTokenBuildVersion { get; set; }

    /// <summary>
    /// Parts 2, 5, 1 with no token give "2.5.1"; with token "beta.3" they give "2.5.1-beta.3".
    /// </summary>
    public string FullVersionName() =>
        string.IsNullOrEmpty(PreReleaseTokenBuildVersion)
            ? $"{MajorBuildVersion}.{MinorBuildVersion}.{PatchBuildVersion}"
            : $"{MajorBuildVersion}.{MinorBuildVersion}.{PatchBuildVersion}-{PreReleaseTokenBuildVersion}";

    public void SetVersion(string version)
    {
        // Parse throws on text it cannot read, and the fields are set only after it succeeds, so
        // they stay unchanged on failure. Build metadata is not kept: "1.0.0+abc" comes back as
        // "1.0.0".
        var parsed = SemVersion.Parse(version, SemVersionStyles.Any);
        MajorBuildVersion = (int)parsed.Major;
        MinorBuildVersion = (int)parsed.Minor;
        PatchBuildVersion = (int)parsed.Patch;
        PreReleaseTokenBuildVersion = parsed.Prerelease;
    }
}
