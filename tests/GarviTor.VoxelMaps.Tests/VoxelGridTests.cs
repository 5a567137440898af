using GarviTor.Spatial;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// The grid the voxel maps fit to a cloud, which the change maps, the wall finder and the floor
/// finder bin their points on.
/// </summary>
public class VoxelGridTests
{
	[Fact]
	public void CloudMaximumOnACubeEdge_ItsPointsAreInTheMap()
	{
		// A 0.4 m block from the origin: its far faces lie exactly on the edges of 0.2 m cubes.
		var points = TestClouds.Block(0, 0.41, 0, 0.41, 0, 0.41, 0.1);
		var map = new IndexedVoxelMap(points, 0.2, 1);

		Assert.True(map.CalculateVoxelEdges(null, out string error), error);
		Assert.True(map.ProcessData(out error), error);

		int mapped = 0;
		for (int i = 0; i < map.XBinCount; i++)
			for (int j = 0; j < map.YBinCount; j++)
				for (int k = 0; k < map.ZBinCount; k++)
					mapped += map.MapData[i][j][k]?.Count ?? 0;
		Assert.Equal(points.Count, mapped);
		Assert.False(map.GetIndices(0.41, 0.2, 0.2, out _, out _, out _));
	}

	[Fact]
	public void AFlatPlaneOnAWholeNumberHeight_IsInAMapFittedToMultiplesOfTheSize()
	{
		var points = TestClouds.Block(0, 1, 0, 1, 2, 2, 0.25);
		var map = new DenseIndexedVoxelMapXYZ(points, 0.5, 1);

		Assert.True(map.CalculateVoxelEdgesAsMultipleOfSize(null, out string error), error);
		Assert.True(map.ProcessData(out error), error);

		Assert.Equal(1u, map.ZBinCount);
		Assert.Equal(points.Count, map.MapData.Values.Sum(v => v.Count));
	}

	[Fact]
	public void DenseMapKeys_DecodeToTheirVoxels()
	{
		// 49 x bins: 49 * (1 / 49) rounds below 1, so a key on a whole row must not decode a row too low.
		var points = TestClouds.Block(0, 48.6, 0, 2.6, 0, 1.6, 0.5);
		var map = new DenseIndexedVoxelMap(points, 1, 1);

		Assert.True(map.CalculateVoxelEdges(null, out string error), error);
		Assert.True(map.ProcessData(out error), error);

		Assert.Equal(49u, map.XBinCount);
		foreach (var key in map.MapData.Keys)
		{
			map.XYZFromCombined(key, out uint x, out uint y, out uint z);
			Assert.True(x < map.XBinCount && y < map.YBinCount && z < map.ZBinCount);
			Assert.Equal(key, map.CombinedIndex((int)x, (int)y, (int)z));
		}
	}

	[Fact]
	public void AMapWrittenOverALongerFile_IsTheSameAsOneWrittenAfresh()
	{
		using var folder = new TestFolder();
		var big = new IndexedVoxelMap(TestClouds.Block(0, 4, 0, 4, 0, 4, 0.5), 1, 1);
		var small = new IndexedVoxelMap(TestClouds.Block(0, 1, 0, 1, 0, 1, 0.5), 1, 1);
		foreach (var map in new[] { big, small })
		{
			Assert.True(map.CalculateVoxelEdges(null, out string error), error);
			Assert.True(map.ProcessData(out error), error);
		}

		string fresh = folder.File("fresh.ply"), reused = folder.File("reused.ply");
		Assert.True(small.WriteVoxelMapToPly(fresh, out string message), message);
		Assert.True(big.WriteVoxelMapToPly(reused, out message), message);
		Assert.True(small.WriteVoxelMapToPly(reused, out message), message);
		Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(reused));

		Assert.True(BinaryVoxelMap.WriteBinaryVoxelMapToPly(fresh, small, out message), message);
		Assert.True(BinaryVoxelMap.WriteBinaryVoxelMapToPly(reused, big, out message), message);
		Assert.True(BinaryVoxelMap.WriteBinaryVoxelMapToPly(reused, small, out message), message);
		Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(reused));
	}

	[Fact]
	public void In2D_ThePointClosestToTheVoxelCentreIgnoresHeight()
	{
		// One voxel: the first point is off centre on the ground, the second on the centre but high up.
		var cloud = new PointCloudData
		{
			XValues = new[] { 0.1, 0.5 },
			YValues = new[] { 0.1, 0.5 },
			ZValues = new[] { 0.0, 10.0 },
		};
		var voxeliser = new IndexVoxeliser(new ThreeDRange(0, 0.9, 0, 0.9, 0, 10), 1, GridType.TwoD);
		voxeliser.AddPoints(cloud);

		voxeliser.FindPointIndexClosestToVoxelCentrePerVoxel(cloud, out int[] selected);

		Assert.Equal(new[] { 1 }, selected);
	}
}
