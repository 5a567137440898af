using System;
using System.Collections.Generic;
using System.Linq;

namespace Velnonor.Licensing.Models
{
    /// <summary>
    /// A licensed product with its features; two products are the same when id, name and the
    /// features in order match.
    /// </summary>
    public class LicenseProduct : IEquatable<LicenseProduct>
    {
        public LicenseProduct(int id, string name, IEnumerable<LicenseFeature> features)
        {
            Id = id;
            Name = name;
            Features = features?.ToList() ?? new List<LicenseFeature>();
        }

        public int Id { get; }

        public string Name { get; }

        public IReadOnlyList<LicenseFeature> Features { get; }

        public bool Equals(LicenseProduct other) =>
            other is not null && Id == other.Id && Name == other.Name && Features.SequenceEqual(other.Features);

        public override bool Equals(object obj) => Equals(obj as LicenseProduct);

        public override int GetHashCode() => HashCode.Combine(Id, Name);
    }
}
