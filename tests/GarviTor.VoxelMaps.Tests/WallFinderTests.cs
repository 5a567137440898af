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
}
