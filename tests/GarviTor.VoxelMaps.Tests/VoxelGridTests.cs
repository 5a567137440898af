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
}
