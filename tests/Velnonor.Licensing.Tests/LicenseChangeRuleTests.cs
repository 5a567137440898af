/*
 * Checks the comparer that decides whether two licence models differ. A helper builds a licence
 * with one product whose features carry the given ids and share one expiry. The tests change
 * feature order, expiry, feature count and product name one at a time. They also expect a licence
 * without products, or without features, never to equal another licence.
 */
using Velnonor.Licensing.BackgroundApp.Comparers;
using Velnonor.Licensing.Core.Infrastructure;
using Xunit;

namespace Velnonor.Licensing.Tests;

/// <summary>
/// The Licensing Manager writes a "licence changed" notification only when this comparer finds
/// the previous and current licence different.
/// </summary>
public class LicenseChangeRuleTests
{
    /// <summary>
    /// Every feature gets the same expiry and the name "F" plus its id, so only the argument under
    /// test varies.
    /// </summary>
    private static LicenseModel License(DateTime? expiry, params int[] featureIds) => new()
    {
        Id = "key-1",
        Type = "HL",
        Products =
        [
            new LicenseProductModel
            {
                Id = 3,
                Name = "Scan",
                Features = featureIds.Select(id => new LicenseFeatureModel { Id = id, Name = $"F{id}", ExpirationDate = expiry }).ToList(),
            },
        ],
    };

    [Fact]
    public void Licences_differ_only_when_a_compared_value_differs()
    {
        var comparer = new LicenseModelUpdateEqualityComparer();
        var expiry = new DateTime(2026, 6, 30);

        // The same features in a different order still count as equal.
        Assert.True(comparer.Equals(License(expiry, 1, 2), License(expiry, 2, 1)));
        Assert.False(comparer.Equals(License(expiry, 1, 2), License(expiry.AddDays(30), 1, 2)));
        Assert.False(comparer.Equals(License(expiry, 1, 2), License(expiry, 1)));

        var renamed = License(expiry, 1);
        renamed.Products.Single().Name = "Scan Pro";
        Assert.False(comparer.Equals(License(expiry, 1), renamed));
    }

    [Fact]
    public void Licence_without_products_or_features_always_counts_as_changed()
    {
        var comparer = new LicenseModelUpdateEqualityComparer();

        Assert.False(comparer.Equals(new LicenseModel { Id = "key-1" }, new LicenseModel { Id = "key-1" }));
        // License(null) has one product with no features, and that alone makes the comparer report
        // a change.
        Assert.False(comparer.Equals(License(null), License(null)));
    }
}
