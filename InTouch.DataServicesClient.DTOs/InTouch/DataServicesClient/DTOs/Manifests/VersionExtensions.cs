using Semver;

namespace InTouch.DataServicesClient.DTOs.Manifests;

public static class VersionExtensions
{
    /// <summary>
    /// The manifest's version, parsed for ordering and comparison.
    /// </summary>
    public static SemVersion Version(this Manifest manifest) => manifest.FullVersionName.Version();

    public static SemVersion Version(this string version) => SemVersion.Parse(version, SemVersionStyles.Any);
}
