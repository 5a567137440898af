using GarviTor.Spatial;
using GarviTor.Tools.FloorFinder.Common;
using GarviTor.GDAL;
using GarviTor.GDAL.Functions;
using Newtonsoft.Json.Linq;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// The floor exporter the export floor tool (023) runs once its licence check has passed, and the
/// GDAL raster-to-PNG step it shares with the vertical profiler (116). They run PDAL (the stand-in
/// program at /usr/bin/pdal) and GDAL's gdal_translate/gdaldem (Debian's gdal-bin).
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

	[Fact]
	public void ExtractFloors_TwoStoreysGiveTwoFloorsInTheFloorFile()
	{
		using var folder = new TestFolder();
		var points = TwoStoreys();
		var cloud = TestClouds.Write(folder.File("scan.las"), points, 1000, 20.0 / points.Count);
		var trajectory = TestClouds.WriteTrajectory(folder.File("scan_traj.txt"), Walk(), 999.9, 0.0051);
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
	public void TiffToPng_GrayscaleOpaqueImageWithItsWorldFile()
	{
		using var folder = new TestFolder();
		// A 4 x 3 raster of point counts (0 = empty) with a world file, as the slice rasters are.
		var grid = folder.File("slice.asc");
		File.WriteAllText(grid, "ncols 4\nnrows 3\nxllcorner 10\nyllcorner 20\ncellsize 0.5\n0 1 50 0\n2 0 0 60\n0 0 5 0\n");
		var tiff = folder.File("x-slice.tif");
		var translate = System.Diagnostics.Process.Start("gdal_translate", $"-q -of GTiff -co TFW=YES \"{grid}\" \"{tiff}\"");
		translate.WaitForExit();
		Assert.Equal(0, translate.ExitCode);

		Assert.True(TiffToPng.ConvertTiffToPng("x-slice", tiff, PngColour.Grayscale, true, true, true, null,
			out string png, out string pgw, out string error), error);

		Assert.Equal(folder.File("x-slice.png"), png);
		Assert.True(File.Exists(png));
		var worldFile = File.ReadAllLines(pgw).Select(l => double.Parse(l, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		Assert.Equal(new[] { 0.5, 0, 0, -0.5, 10.25, 21.25 }, worldFile);
		// The colour scale file and the raster it came from are removed.
		Assert.False(File.Exists(tiff));
		Assert.Empty(Directory.GetFiles(folder.Path, "*colour-scale*"));
	}
}
