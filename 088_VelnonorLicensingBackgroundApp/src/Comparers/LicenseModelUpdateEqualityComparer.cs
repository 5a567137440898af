/*
 * Decides whether two licenses still match by comparing license fields, then their products, then
 * each product's features, with each level handing off to the next private overload. Products and
 * features are compared by position after both sides are sorted by Id, and the loop stops at the
 * first mismatch. Only the license-level Id, Type and VendorId feed the hash.
 */
using Velnonor.Licensing.Core.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velnonor.Licensing.BackgroundApp.Comparers
{
    internal class LicenseModelUpdateEqualityComparer : IEqualityComparer<LicenseModel>
    {
        public bool Equals(LicenseModel x, LicenseModel y)
        {
            var areEqual = x.Id == y.Id
            && x.Type == y.Type
            && x.VendorId == y.VendorId
            && x.IsLocked == y.IsLocked
            && x.IsRehostable == y.IsRehostable;

            // Both product lists must be non-empty and equal in count, or the licenses count as
            // unequal; so two licenses with no products never match, even each other.
            if (areEqual
            && x.Products.Any()
            && y.Products.Any()
            && x.Products.Count() == y.Products.Count())
            {
                // Sorting both sides by Id lets products pair up by position, so products [B, A]
                // and [A, B] compare equal.
                var xProds = x.Products.OrderBy(p => p.Id);
                var yProds = y.Products.OrderBy(p => p.Id);

                for (int i = 0; i < xProds.Count(); i++)
                {
                    // Resolves to the private product overload, not to the license-level Equals.
                    areEqual = Equals(xProds.ElementAt(i), yProds.ElementAt(i));

                    if (!areEqual)
                    {
                        break;
                    }
                }
            }
            else
            {
                areEqual = false;
            }

            return areEqual;
        }

        private bool Equals(LicenseProductModel x, LicenseProductModel y)
        {
            var areEqual = x.Id == y.Id
            && x.Name == y.Name;

            // Features follow the same rule: a product without features never equals another.
            if (areEqual
            && x.Features.Any()
            && y.Features.Any()
            && x.Features.Count() == y.Features.Count())
            {
                var xFeats = x.Features.OrderBy(p => p.Id);
                var yFeats = y.Features.OrderBy(p => p.Id);

                for (int i = 0; i < xFeats.Count(); i++)
                {
                    areEqual = Equals(xFeats.ElementAt(i), yFeats.ElementAt(i));

                    if (!areEqual)
                    {
                        break;
                    }
                }
            }
            else
            {
                areEqual = false;
            }

            return areEqual;
        }

        private bool Equals(LicenseFeatureModel x, LicenseFeatureModel y)
        {
            return x.Accessibility == y.Accessibility
            && x.Concurrency == y.Concurrency
            && x.ExpirationDate == y.ExpirationDate
            && x.Id == y.Id
            && x.LicenseType == y.LicenseType
            && x.Name == y.Name
            && x.TrialDuration == y.TrialDuration
            && x.Usable == y.Usable;
        }

        /// <summary>
        /// Every field hashed here is also compared in Equals, so licenses that compare equal get
        /// equal hashes.
        /// </summary>
        public int GetHashCode([System.Diagnostics.CodeAnalysis.DisallowNull] LicenseModel obj)
        {
            return HashCode.Combine(obj.Id, obj.Type, obj.VendorId);
        }
    }
}
