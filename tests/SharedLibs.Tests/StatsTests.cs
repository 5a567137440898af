/*
 * Checks that population variance divides the summed squared deviations from the mean by the
 * count.
 */
using PointsLib.Maths;
using Xunit;

namespace SharedLibs.Tests;

public class StatsTests
{
    [Fact]
    public void VarinceOfPopulationDividesByTheCount()
    {
        // Mean is 5, squared deviations sum to 32, and 32/8 gives 4, compared to 9 decimal places.
        Assert.Equal(4.0, Stats.VarinceOfPopulation(new[] { 2.0, 4, 4, 4, 5, 5, 7, 9 }), 9);
        // A single value equals its mean, so the variance is zero.
        Assert.Equal(0.0, Stats.VarinceOfPopulation(new[] { 3.0 }), 9);
    }
}
