using GarviTor.Tools.VerticalProfiler.Common;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// What the vertical profiler tool (116) runs once its licence check has passed: slices through
/// PDAL (the stand-in at /usr/bin/pdal), rasters and PNG images through GDAL.
/// </summary>
public class VerticalProfilerTests
{
	[Fact]
	public void Process_TwoStoreysGiveASliceAndASideViewImageAcrossEachAxis()
	{
		using var folder = new TestFolder();
		var points = FloorExportTests.TwoStoreys();
		var cloud = TestClouds.Write(folder.File("scan.las"), points, 1000, 20.0 / points.Count);
		var trajectory = TestClouds.WriteTrajectory(folder.File("scan_traj.txt"), FloorExportTests.Walk(), 999.9, 0.0051);
		var output = folder.File("profiles");

		// As the tool's Main passes it on with -l (aligned slices kept) and no other option.
		Assert.True(new VerticalProfilerProcessor(trajectory, cloud, output, null, null, true, null).Process(out string error), error);

		// The 1.5 m slices are centred on the 6 m by 4 m room, across both storeys.
		var xSlice = TestClouds.Read(Path.Combine(output, "x-slice.laz"));
		Assert.InRange(xSlice.Min(p => p.X), 2.25, 3.75);
		Assert.InRange(xSlice.Max(p => p.X), 2.25, 3.75);
		Assert.Equal(0.01, xSlice.Min(p => p.Z), 2);
		Assert.Equal(5.78, xSlice.Max(p => p.Z), 2);
		var ySlice = TestClouds.Read(Path.Combine(output, "y-slice.laz"));
		Assert.InRange(ySlice.Min(p => p.Y), 1.25, 2.75);
		Assert.InRange(ySlice.Max(p => p.Y), 1.25, 2.75);

		// Side views at 5 mm a pixel: 4 m (x-slice) or 6 m (y-slice) wide, 5.8 m high.
		foreach (var (name, width) in new[] { ("x-slice", 797), ("y-slice", 1197) })
		{
			var png = File.ReadAllBytes(Path.Combine(output, name + ".png"));
			Assert.Equal(width, System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
			Assert.Equal(1155, System.Buffers.Binary.BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
			Assert.Equal(new[] { "0.005", "0", "0", "-0.005" }, File.ReadLines(Path.Combine(output, name + ".pgw")).Take(4));
		}
	}
}
