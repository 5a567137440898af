/*
 * Checks spatial routines on small hand-made point sets. These are plane fitting through chosen
 * point triples, panoramic raster binning and reconstruction, linear interpolation with an index
 * cursor, and octree occupancy, voxel search and clustering. Each test builds its input inline or
 * with TestClouds and asserts exact indices or values.
 */
using GarviTor.Spatial;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.PCL.PCL;
using GarviTor.Spatial.Planes;
using GarviTor.Spatial.Rasters;

namespace GarviTor.Algorithms.Tests;

public class GeometryTests
{
	[Fact]
	public void FastFitPlaneFindsTheSurfaceThroughTheBestTriple()
	{
		var (x, y, z) = TestClouds.Plane(4, 0.1);
		// Raises point 5 off the plane, so the triple (0, 5, 10) fits worse than the others.
		z[5] += 0.05;
		var triples = new List<(int, int, int)> { (0, 5, 10), (0, 3, 12), (0, 1, 2) };
		Assert.True(RMSPlane.SpecificFastFitPlane(triples, x, y, z, 0.3, out var plane));
		Assert.True(plane.RMS < 0.02, $"RMS {plane.RMS}");
		// The absolute dot product accepts a fitted normal facing either way along (0.1, 0.2, −1).
		Assert.True(Math.Abs(plane.CalculatedPlane.Normal.DotProduct(new MathNet.Spatial.Euclidean.Vector3D(0.1, 0.2, -1).Normalize())) > 0.99);
		// No plane through a triple keeps every point within 1 cm.
		Assert.False(RMSPlane.SpecificFastFitPlane(triples, x, y, z, 0.01, out _));
	}

	[Fact]
	public void RasterCellsBinDirectionsAndReconstructThem()
	{
		var raster = new PanoramicRasterProperties(360, false, true);
		// 360 columns at one degree each give 180 rows of altitude.
		Assert.Equal(180u, raster.Height);
		Assert.Equal(-90, raster.AzimuthEdges[0]);

		// Azimuth -135 lies past -90 the long way round: column (360 - 45) at 1 degree a cell.
		HistCounts2.Run(new[] { 10.5, -89.5, 10.5 }, new[] { 0.5, -135.5, 0.2 }, raster.AltitudeEdges, raster.AzimuthEdges, raster.DegreesPerPixel, out var map);
		// The asserted cells agree with rows counted down from altitude 90 and columns counted up
		// from azimuth −90: altitude 10.5 gives 90 − 10.5 = 79.5, row 79, and azimuth 0.5 gives
		// 90.5, column 90. Empty cells are null rather than empty lists.
		Assert.Equal(new[] { 0, 2 }, map[79, 90]);
		Assert.Equal(new[] { 1 }, map[179, 314]);
		Assert.Null(map[0, 0]);

		raster.ReconstructPoint(2, 79, 90, out var px, out var py, out var pz);
		// Altitude 10.5 and azimuth 0.5 sit at the centre of cell (79, 90), so reconstructing at
		// range 2 matches them to nine digits.
		Assert.Equal(2 * Math.Sin(10.5 * Math.PI / 180), pz, 9);
		Assert.Equal(0.5, Math.Atan2(py, px) * 180 / Math.PI, 9);

		var hemisphere = new PanoramicRasterProperties(180, true, true);
		HistCounts2.Run(new[] { 0.5 }, new[] { 170.0 }, hemisphere.AltitudeEdges, hemisphere.AzimuthEdges, hemisphere.DegreesPerPixel, out var half);
		// Azimuth 170 lies outside the half raster, so no cell gets the point; Cast flattens the
		// two-dimensional array.
		Assert.All(half.Cast<List<int>>(), cell => Assert.Null(cell));
	}

	[Fact]
	public void LinearInterpolantFollowsTheIndexAndRefusesInputsOutsideItsRange()
	{
		var interpolant = new LinearScalarInterpolant(new List<double> { 10, 11, 13 }, new List<double> { 0, 1, 2 });
		int index = 0;

		// 12 lies between 11 and 13: 1 + (12 − 11) / (13 − 11) = 1.5, and the cursor moves to the
		// lower bracket, index 1.
		Assert.True(interpolant.Interpolate(12, ref index, out var value, out _, false));
		Assert.Equal(1.5, value);
		Assert.Equal(1, index);
		// 14 is past the last x, so the call fails and names the value; with the last flag true it
		// extrapolates as 2 + (14 − 13) / 2 = 2.5.
		Assert.False(interpolant.Interpolate(14, ref index, out _, out var error, false));
		Assert.Contains("14", error);
		Assert.True(interpolant.Interpolate(14, ref index, out value, out _, true));
		Assert.Equal(2.5, value);
	}

	[Fact]
	public void OctreesOnOneBoxShareVoxelsAndFindOccupiedOnes()
	{
		var box = new ThreeDRange(0, 4, 0, 4, 0, 4);
		var first = new OctreeWithSearchFunctionsWrapper();
		first.DefineBoundingBox(box);
		Assert.True(first.BuildOctree(new[] { 0.1, 0.2, 0.3, 3.5 }, new[] { 0.1, 0.1, 0.1, 3.5 }, new[] { 0.1, 0.1, 0.1, 3.5 }, 4, 1.0, null));
		var second = new OctreeWithSearchFunctionsWrapper();
		// Both trees use the same box, which is why their depths match even though their points
		// differ.
		second.DefineBoundingBox(box);
		Assert.True(second.BuildOctree(new[] { 0.9 }, new[] { 0.9 }, new[] { 0.9 }, 1, 1.0, null));

		Assert.Equal(first.TreeDepth, second.TreeDepth);
		Assert.Equal(3u, first.TreeDepth);
		Assert.Equal(2u, first.LeafCount);
		uint[] ix = null, iy = null, iz = null;
		int[] counts = null;
		int total = 0, found = 0;
		// The arrays start null and are filled through ref by the call.
		Assert.True(first.GetOccupiedVoxelIndices(2, ref ix, ref iy, ref iz, ref counts, ref total, ref found));
		Assert.Equal(1, found);
		Assert.Equal((0u, 0u, 0u, 3), (ix[0], iy[0], iz[0], total));

		double[] cx = null, cy = null, cz = null;
		int centres = 0;
		Assert.True(second.GetOccupiedVoxelCentres(ref cx, ref cy, ref cz, ref centres));
		int pointsFound = 0;
		// The only centre of the second tree lies in the voxel holding the first tree's three
		// points near the origin, and pointsFound sizes the index read that follows.
		Assert.True(first.CheckVoxelOccupancyAndStore(cx[0], cy[0], cz[0], 3, ref pointsFound));
		int[] indices = null;
		first.GetIndicesInMostRecentVoxelSearch(pointsFound, ref indices);
		Assert.Equal(new[] { 0, 1, 2 }, indices);
	}

	[Fact]
	public void OctreeClustersSeparateGroupsAndLeaveNoise()
	{
		var points = new List<PointCloudPoint>();
		foreach (var (ox, count) in new[] { (0.0, 5), (10.0, 4) })
			for (int i = 0; i < count; i++)
				points.Add(new PointCloudPoint { X = ox + i * 0.05, Y = 0, Z = 0 });
		// Two groups spaced 0.05 apart along x, 10 apart from each other, plus a lone point at (5,
		// 5, 5).
		points.Add(new PointCloudPoint { X = 5, Y = 5, Z = 5 });
		var octree = new OctreeWithSearchFunctionsWrapper();
		Assert.True(octree.BuildOctree(points.Select(p => new Xyz(p.X, p.Y, p.Z)).ToList(), 1.0, null, out var error), error);
		var assignment = new int[points.Count];

		// Minimum cluster size 2 and tolerance 0.1 cover the 0.05 spacing, so the two groups
		// become clusters 0 and 1 and the lone point gets −1.
		Assert.True(octree.OctreeFindClusters(2, 0.1, ref assignment, null, ref error));

		Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 1, 1, 1, -1 }, assignment);
	}

	/// <summary>
	/// Adapts coordinates to IBasePoint for the list overload of BuildOctree.
	/// </summary>
	private sealed record Xyz(double X, double Y, double Z) : GarviTor.Spatial.ClusterExtraction.IBasePoint;
}
