using GarviTor.Spatial;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial.Rasters;

namespace GarviTor.Algorithms.Tests;

public class ConvexHullTests
{
	[Fact]
	public void HiddenPointRemovalKeepsAWallAndDropsAPointBehindIt()
	{
		// As the edge filter does: project each point seen from the scanner, add the scanner, take the
		// hull. The hidden point lies on the ray of a wall point.
		var kernel = new ExponentialInversionKernel();
		kernel.SetHiddenPointRemovalOperator(-1e-4);
		var projection = new SphericalProjection(kernel);
		var cloud = new List<GeoXYZDataPoint>();
		for (int y = -5; y <= 5; y++)
			for (int z = -5; z <= 5; z++)
				cloud.Add(new GeoXYZDataPoint(2, y * 0.2, z * 0.2));
		cloud.Add(new GeoXYZDataPoint(4, 0, 0));
		var xyz = new double[(cloud.Count + 1) * 3];
		for (int i = 0; i < cloud.Count; i++)
			projection.Process(cloud[i], out xyz[3 * i], out xyz[3 * i + 1], out xyz[3 * i + 2]);

		Assert.True(new ConvexHullFilterWrapper().ApplyFilter(xyz, cloud.Count + 1, null, null, out var hull, out var count, out var error), error);

		Assert.DoesNotContain(cloud.Count - 1, hull.Take(count));
		Assert.Contains(cloud.Count, hull.Take(count));
		Assert.Equal(cloud.Count - 1, hull.Take(count).Count(i => i < cloud.Count - 1));
	}

	[Fact]
	public void PointsInOnePlaneHaveNoHull()
	{
		var (x, y, _) = TestClouds.Plane(3, 1, tilt: false);
		var xyz = x.SelectMany((v, i) => new[] { v, y[i], 0.0 }).ToArray();

		Assert.False(new ConvexHullFilterWrapper().ApplyFilter(xyz, x.Length, null, null, out _, out _, out var error));
		Assert.Contains("plane", error);
	}
}
