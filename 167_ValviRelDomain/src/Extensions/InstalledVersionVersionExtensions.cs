using Semver;

namespace InTouch.Domain.Extensions
{
    public static class InstalledVersionVersionExtensions
    {
        /// <summary>
        /// The version string of an installed version, parsed for ordering and comparison.
        /// </summary>
        public static SemVersion SemanticVersion(this InstalledVersion version) =>
            SemVersion.Parse(version.Version, SemVersionStyles.Any);
    }
}
