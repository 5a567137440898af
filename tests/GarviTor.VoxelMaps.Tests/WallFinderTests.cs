using GarviTor.Spatial;
using GarviTor.Tools.WallVoxelFinder.Common;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// The wall finder calculation the wall finder tool (015) runs once its licence check has passed.
/// </summary>
public class WallFinderTests
{
	[Fact]
	public void FloorAndTwoWalls_WallPointsGreenFloorPointsGrey()
	{
		using var folder = new TestFolder();
		var floor = TestClouds.Block(0.03, 4, 0.03, 4, 0.01, 0.01, 0.1);
		var leftWall = TestClouds.Block(0.01, 0.01, 0.03, 4, 0.03, 2.4, 0.1);
		var rightWall = TestClouds.Block(3.99, 3.99, 0.03, 4, 0.03, 2.4, 0.1);
		var cloud = TestClouds.Write(folder.File("scan.las"), floor.Concat(leftWall).Concat(rightWall).ToList(), startTime: 1000, timeStep: 0.001);
		// The scanner walks down the middle of the room while the points are captured.
		var trajectory = TestClouds.WriteTrajectory(folder.File("scan_traj.txt"),
			Enumerable.Range(0, 500).Select(i => (2.0, 0.2 + i * 0.0072, 1.5)), startTime: 999.9, timeStep: 0.01);
		var classified = folder.File("walls/classified.las");

		Assert.True(new WallFinderCalcs().FindWalls(cloud, trajectory, classified, null, null, null, null, null, out string error), error);

		var points = TestClouds.Read(classified);
		var wallPoints = points.Skip(floor.Count).Where(p => p.Z > 0.8).ToList();
		var floorPoints = points.Take(floor.Count).Where(p => p.X > 0.8 && p.X < 3.2).ToList();
		Assert.NotEmpty(wallPoints);
		Assert.All(wallPoints, p => Assert.Equal(VoxelMapBase.Green, p.RGB));
		Assert.All(floorPoints, p => Assert.Equal(VoxelMapBase.Grey, p.RGB));
	}

	[Fact]
	public void CloudTimedBeforeTheTrajectory_IsReportedAsAnError()
	{
		using var folder = new TestFolder();
		var cloud = TestClouds.Write(folder.File("scan.las"), TestClouds.Block(0.03, 4, 0.03, 4, 0.01, 0.01, 0.1), startTime: 1000, timeStep: 0.001);
		var trajectory = TestClouds.WriteTrajectory(folder.File("scan_traj.txt"),
			Enumerable.Range(0, 100).Select(i => (2.0, 2.0, 1.5)), startTime: 2000, timeStep: 0.01);

		Assert.False(new WallFinderCalcs().FindWalls(cloud, trajectory, folder.File("classified.las"), null, null, null, null, null, out string error));
		Assert.NotEmpty(error);
	}

	[Fact]
	public void FindWalls_CubesWhoseNormalsPointUpAndDownAreNotWalls()
	{
		// A column of three cubes of horizontal points whose normals point up on one half and down
		// on the other.
		var points = TestClouds.Block(0.01, 0.08, 0.01, 0.08, 0.01, 0.29, 0.02);
		var voxelMap = new IndexedVoxelMap(points, 0.1, 1);
		Assert.True(voxelMap.CalculateVoxelEdges(null, out string error), error);
		Assert.True(voxelMap.ProcessData(out error), error);

		voxelMap.FindWalls(points.Select(p => p.X < 0.04 ? 1.0 : -1.0).ToArray(), 3, 0.1);

		Assert.All(points, p => Assert.Equal(VoxelMapBase.Grey, p.RGB));
	}
}
