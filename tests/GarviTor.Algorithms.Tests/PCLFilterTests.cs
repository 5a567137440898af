using GarviTor.Spatial.PCL;

namespace GarviTor.Algorithms.Tests;

public class PCLFilterTests
{
	private static (double[] x, double[] y, double[] z, int outlier) PlaneWithOutlier()
	{
		var (x, y, z) = TestClouds.Plane(20, 0.05);
		int outlier = 137;
		z[outlier] += 2.0;
		return (x, y, z, outlier);
	}

	[Fact]
	public void SORFilterRemovesAnOutlierFromTheActivePointsAndReturnsPositionsWithinThem()
	{
		var (x, y, z, outlier) = PlaneWithOutlier();
		// As the SOR tool passes its active indices: every point but the first.
		var active = Enumerable.Range(1, x.Length - 1).ToArray();
		var filter = new SORFilterWrapper(8, 1.0);

		Assert.True(filter.ApplyFilter(x, y, z, active, active.Length, null, null, out var retained, out var count, out var error), error);
		filter.Dispose();

		Assert.Equal(active.Length - 1, count);
		Assert.DoesNotContain(outlier - 1, retained);
		Assert.Contains(0, retained);
	}

	[Fact]
	public void NormalSpaceSamplingDrawsFromEveryNormalDirection()
	{
		// A floor of 400 points and a wall of 100: a sample of 60 takes half from the wall.
		var (fx, fy, fz) = TestClouds.Plane(20, 0.05, tilt: false);
		var (wx, wy, _) = TestClouds.Plane(10, 0.05, tilt: false, seed: 2);
		var x = fx.Concat(wx.Select(v => 2.0)).ToArray();
		var y = fy.Concat(wy).ToArray();
		var z = fz.Concat(wx.Select(v => v + 1.5)).ToArray();
		var filter = new NormalSpaceSamplingFilterWrapper(60) { SearchRadius = 0, KNearestNeighbours = 7, BinsX = 10, BinsY = 10, BinsZ = 10 };
		int[] retained = null;
		int count = 0;
		string error = null;

		Assert.True(((PCLFilter)filter).ApplyFilter(x, y, z, null, null, ref retained, ref count, ref error), error);

		Assert.Equal(60, count);
		Assert.InRange(retained.Count(i => i >= fx.Length), 25, 35);
	}

	[Fact]
	public void PointToPlaneNoiseFiltersRemoveAPointOffTheSurface()
	{
		var (x, y, z) = TestClouds.Plane(20, 0.05);
		z[210] += 0.05;
		var all = Enumerable.Range(0, x.Length).ToArray();
		foreach (PCLFilterUsingIndices filter in new PCLFilterUsingIndices[]
		{
			new KNNPointToPlaneFilterWrapper(10, 0.01, 0) { CentreToOrigin = true },
			new RadiusNNPointToPlaneFilterWrapper(0.08, 0.16, 0.01, 0) { CentreToOrigin = true }
		})
		{
			int[] retained = null;
			int count = 0;
			Assert.True(filter.ApplyFilter(x, y, z, all, all.Length, null, null, ref retained, ref count, out var error), error);
			Assert.DoesNotContain(210, retained.Take(count));
			Assert.True(count > x.Length * 0.9, $"{filter.GetType().Name} kept {count}");
		}
	}

	[Fact]
	public void AFilterRefusesIndicesOutsideTheCloud()
	{
		var (x, y, z) = TestClouds.Plane(5, 0.1);
		int[] retained = null;
		int count = 0;

		Assert.False(new UniformSamplingFilterWrapper(0.1).ApplyFilter(x, y, z, new[] { 0, 99 }, 2, null, null, ref retained, ref count, out var error));
		Assert.Contains("99", error);
	}
}
