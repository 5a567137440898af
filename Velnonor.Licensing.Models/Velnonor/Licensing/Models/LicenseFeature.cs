using System;

namespace Velnonor.Licensing.Models
{
    /// <summary>
    /// A licensed feature; two features are the same when id and name match.
    /// </summary>
    public class LicenseFeature : IEquatable<LicenseFeature>
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool Equals(LicenseFeature other) => other is not null && Id == other.Id && Name == other.Name;

        public override bool Equals(object obj) => Equals(obj as LicenseFeature);

        public override int GetHashCode() => HashCode.Combine(Id, Name);
    }
}
