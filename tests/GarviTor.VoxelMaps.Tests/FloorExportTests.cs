using GarviTor.Spatial;
using GarviTor.Tools.FloorFinder.Common;
using Newtonsoft.Json.Linq;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// The floor exporter the export floor tool (023) runs once its licence check has passed. It runs
/// PDAL (the stand-in program at /usr/bin/pdal).
/// </summary>
public class FloorExportTests
{
	/// <summary>
	/// A 6 m by 4 m room of two storeys (floors at 0 and 3 m, walls 2.8 m high).
	/// </summary>
	internal static List<PointCloudPoint> TwoStoreys()
	{
		const double s = 0.15;
		var points = new List<PointCloudPoint>();
		foreach (double z0 in new[] { 0.01, 3.01 })
		{
			points.AddRange(TestClouds.Block(0.03, 6, 0.03, 4, z0, z0, s));
			points.AddRange(TestClouds.Block(0.01, 0.01, 0.03, 4, z0 + 0.07, z0 + 2.8, s));
			points.AddRange(TestClouds.Block(5.99, 5.99, 0.03, 4, z0 + 0.07, z0 + 2.8, s));
			points.AddRange(TestClouds.Block(0.03, 6, 0.01, 0.01, z0 + 0.07, z0 + 2.8, s));
			points.AddRange(TestClouds.Block(0.03, 6, 3.99, 3.99, z0 + 0.07, z0 + 2.8, s));
		}
		return points;
	}

	/// <summary>
	/// 2000 samples walking the ground storey at scanner height, then 2000 upstairs.
	/// </summary>
	internal static IEnumerable<(double, double, double)> Walk() =>
		Enumerable.Range(0, 4000).Select(i => (1.0 + (i % 2000) * 0.002, 2.0, i < 2000 ? 1.5 : 4.5));

	/// <summary>
	/// Writes the points as scan.las, spread over 20 s, and the walk as its trajectory.
	/// </summary>
	private static (string Cloud, string Trajectory) WriteScan(TestFolder folder, List<PointCloudPoint> points) =>
		(TestClouds.Write(folder.File("scan.las"), points, 1000, 20.0 / points.Count),
		 TestClouds.WriteTrajectory(folder.File("scan_traj.txt"), Walk(), 999.9, 0.0051));

	[Fact]
	public void ExtractFloors_TwoStoreysGiveTwoFloorsInTheFloorFile()
	{
		using var folder = new TestFolder();
		var points = TwoStoreys();
		var (cloud, trajectory) = WriteScan(folder, points);
		var output = folder.File("floors");
		var options = new FloorExporter.FloorExporterOptions();
		options.SetOutputFormats(new List<string> { "laz" });

		Assert.Equal(0, new FloorExporter(trajectory, cloud, output, options, null, null, null, null).ExtractFloors(out string error));
		Assert.Equal("", error);

		var floorFile = JObject.Parse(File.ReadAllText(Path.Combine(output, "floors.json")));
		Assert.InRange((double)floorFile["yaw"], -0.01, 0.01);
		var floors = floorFile["floors"].ToList();
		Assert.Equal(new[] { "floor0", "floor1" }, floors.Select(f => (string)f["name"]));
		Assert.Equal(1.5, (double)floors[0]["centre"], 2);
		Assert.Equal(4.5, (double)floors[1]["centre"], 2);
		Assert.Equal(0.75, (double)floors[0]["sliceBottom"], 2);
		Assert.Equal(2.25, (double)floors[0]["sliceTop"], 2);
		// Each floor's slice (a .laz file) holds the points between its slice bottom and top.
		var slice = TestClouds.Read(Path.Combine(output, "floor1.laz"));
		Assert.InRange(slice.Min(p => p.Z), 3.75, 5.25);
		Assert.InRange(slice.Max(p => p.Z), 3.75, 5.25);
	}

	[Fact]
	public void FindFloorCentresAndYaw_FloorFileHoldsTheGivenSliceOffsetAndThickness()
	{
		using var folder = new TestFolder();
		var points = TwoStoreys();
		var (cloud, trajectory) = WriteScan(folder, points);
		var floorFile = folder.File("floors.json");

		Assert.True(new FloorCentreFinder(trajectory, cloud, floorFile, null, null, null).FindFloorCentresAndYaw(0.25, 1.0, out string error), error);

		// A 1 m slice centred 0.25 m above the 1.5 m floor centre.
		var floor = JObject.Parse(File.ReadAllText(floorFile))["floors"][0];
		Assert.Equal(1.25, (double)floor["sliceBottom"], 2);
		Assert.Equal(2.25, (double)floor["sliceTop"], 2);
	}

	[Fact]
	public void ExtractFloors_FloorHeightIsFoundAboveAnEmptyBottomOfItsSearchBand()
	{
		using var folder = new TestFolder();
		// The ground storey's walls end at 1.3 m, so nothing lies between 1.5 m (3 m below the upper
		// scanner height) and the upper floor. Dense floors give the floor cubes enough points.
		var points = TwoStoreys().Where(p => p.Z < 1.3 || p.Z > 3)
			.Concat(new[] { 0.01, 3.01 }.SelectMany(z => TestClouds.Block(0.03, 6, 0.03, 4, z, z, 0.03))).ToList();
		var (cloud, trajectory) = WriteScan(folder, points);
		var output = folder.File("floors");
		var options = new FloorExporter.FloorExporterOptions { SliceOffsetHeightFromFloor = true };
		options.SetOutputFormats(new List<string> { "laz" });

		Assert.Equal(0, new FloorExporter(trajectory, cloud, output, options, null, null, null, null).ExtractFloors(out string error));

		var floors = JObject.Parse(File.ReadAllText(Path.Combine(output, "floors.json")))["floors"].ToList();
		Assert.Equal(3.01, (double)floors[1]["bottom"], 2);
	}

	[Fact]
	public void ExtractFloors_MillimetreScaleMultipliesTheWorldFileExactly()
	{
		using var folder = new TestFolder();
		var points = TwoStoreys();
		var (cloud, trajectory) = WriteScan(folder, points);
		var output = folder.File("floors");
		var options = new FloorExporter.FloorExporterOptions();
		options.SetOutputFormats(new List<string> { "tiff" });
		options.SetRasterScale("mm");

		Assert.Equal(0, new FloorExporter(trajectory, cloud, output, options, null, null, null, null).ExtractFloors(out string error));

		// The 5 mm pixel size.
		Assert.Equal("5", File.ReadLines(Path.Combine(output, "floor0.tfw")).First());
	}
}
