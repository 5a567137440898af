/*
 * Builds LAS clouds of a floor with a box that moves between a reference scan and a comparison
 * scan. It runs VoxelScan2ScanChangeMapCalcs from both clouds, from a saved reference map, or from
 * two saved maps, and checks the output colours: grey for unchanged, green for new, blue for
 * removed. Saved maps combine only when their voxel grids match. VoxelCad2ScanChangeMapCalcs is
 * checked with a model half covered by a scan: model points come out green or grey, and the JSON
 * and text reports give the completion percentage.
 */
using GarviTor.Spatial;
using GarviTor.Tools.VoxelChangeMap.Common;
using Newtonsoft.Json.Linq;
using GarviTor.VoxelMaps;

namespace GarviTor.VoxelMaps.Tests;

/// <summary>
/// The change map calculators that the scan-to-scan (027) and CAD-to-scan (055) tools run once
/// their licence check has passed.
/// </summary>
public class ChangeMapTests
{
	private static List<PointCloudPoint> Floor() => TestClouds.Block(0.05, 4, 0.05, 4, 0, 0, 0.1);

	/// <summary>
	/// Box(x0) shifts the same block along X only, so Box(1.05) and Box(3.05) hold equal point
	/// counts and act as the box before and after the move.
	/// </summary>
	private static List<PointCloudPoint> Box(double x0) => TestClouds.Block(x0, x0 + 0.4, 1.05, 1.45, 1.05, 1.45, 0.05);

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Scan2Scan_MovedBoxIsNewAtItsNewPlaceAndRemovedAtItsOldOne(bool excludeRemovedVoxels)
	{
		using var folder = new TestFolder();
		var reference = TestClouds.Write(folder.File("reference.las"), Floor().Concat(Box(1.05)).ToList());
		var comparison = TestClouds.Write(folder.File("comparison.las"), Floor().Concat(Box(3.05)).ToList());
		var classified = folder.File("out/classified.las");
		var referenceIndexMap = folder.File("maps/reference-index.ply");
		var comparisonBinaryMap = folder.File("maps/comparison-binary.ply");

		// With excludeRemovedVoxels true, reference points missing from the comparison are left
		// out of the output instead of being appended in blue.
		var calculator = new VoxelScan2ScanChangeMapCalcs(null, excludeRemovedVoxels);
		Assert.True(calculator.ProcessBothClouds("comparison", "reference", comparison, reference, "", classified,
			comparisonBinaryMap, "", "", referenceIndexMap, null, 0.2, 1, out string error), error);

		var points = TestClouds.Read(classified);
		int floorCount = Floor().Count, boxCount = Box(3.05).Count, removedCount = Box(1.05).Count;
		// The output holds the comparison's points in input order, with any removed reference
		// points appended after them.
		Assert.Equal(floorCount + boxCount + (excludeRemovedVoxels ? 0 : removedCount), points.Count);
		Assert.All(points.Take(floorCount), p => Assert.Equal(VoxelMapBase.Grey, p.RGB));
		Assert.All(points.Skip(floorCount).Take(boxCount), p => Assert.Equal(VoxelMapBase.Green, p.RGB));
		// The reference box points are added after the comparison's own, coloured as removed.
		Assert.All(points.Skip(floorCount + boxCount), p =>
		{
			Assert.Equal(VoxelMapBase.Blue, p.RGB);
			// The range 1.0 to 1.5 contains the removed box, which starts at 1.05.
			Assert.InRange(p.X, 1.0, 1.5);
		});
		Assert.True(File.Exists(referenceIndexMap) && File.Exists(comparisonBinaryMap));
	}

	[Fact]
	public void Scan2Scan_SavedReferenceMapGivesTheSameClassificationAsItsCloud()
	{
		using var folder = new TestFolder();
		var reference = TestClouds.Write(folder.File("reference.las"), Floor().Concat(Box(1.05)).ToList());
		var comparison = TestClouds.Write(folder.File("comparison.las"), Floor().Concat(Box(3.05)).ToList());
		var referenceIndexMap = folder.File("reference-index.ply");
		var referenceBinaryMap = folder.File("reference-binary.ply");
		var classified = folder.File("classified.las");

		var calculator = new VoxelScan2ScanChangeMapCalcs(null, false);
		// ProcessSingleCloud saves the reference's binary and index maps. ProcessRefMapCompCloud
		// then takes that index map together with the reference cloud.
		Assert.True(calculator.ProcessSingleCloud(reference, referenceBinaryMap, referenceIndexMap, null, 0.2, 1, out string error), error);
		Assert.True(calculator.ProcessRefMapCompCloud(reference, referenceIndexMap, comparison, classified, "", "", out error), error);

		var points = TestClouds.Read(classified);
		int floorCount = Floor().Count, boxCount = Box(3.05).Count, removedCount = Box(1.05).Count;
		// The calculator was built with false, so removed reference points are appended, matching
		// the false case of the first test.
		Assert.Equal(floorCount + boxCount + removedCount, points.Count);
		Assert.All(points.Take(floorCount), p => Assert.Equal(VoxelMapBase.Grey, p.RGB));
		Assert.All(points.Skip(floorCount).Take(boxCount), p => Assert.Equal(VoxelMapBase.Green, p.RGB));
		Assert.All(points.Skip(floorCount + boxCount), p => Assert.Equal(VoxelMapBase.Blue, p.RGB));
	}

	[Fact]
	public void Scan2Scan_BothSavedMapsCompareOnlyOnTheSameGrid()
	{
		using var folder = new TestFolder();
		var reference = TestClouds.Write(folder.File("reference.las"), Floor().Concat(Box(1.05)).ToList());
		var comparison = TestClouds.Write(folder.File("comparison.las"), Floor().Concat(Box(3.05)).ToList());
		var calculator = new VoxelScan2ScanChangeMapCalcs(null, true);

		// Maps written by one run share the grid of the cloud to classify.
		Assert.True(calculator.ProcessBothClouds("comparison", "reference", comparison, reference, "", folder.File("first.las"),
			"", folder.File("comparison-index.ply"), "", folder.File("reference-index.ply"), null, 0.2, 1, out string error), error);
		var classified = folder.File("classified.las");
		// ProcessBothMaps takes the two index maps written by the run above, together with both
		// clouds.
		Assert.True(calculator.ProcessBothMaps("comparison", "reference", comparison, reference,
			folder.File("comparison-index.ply"), folder.File("reference-index.ply"), classified, "", "", out error), error);

		var points = TestClouds.Read(classified);
		int floorCount = Floor().Count;
		// excludeRemovedVoxels is true here, so no blue points follow the box.
		Assert.Equal(floorCount + Box(3.05).Count, points.Count);
		Assert.All(points.Take(floorCount), p => Assert.Equal(VoxelMapBase.Grey, p.RGB));
		Assert.All(points.Skip(floorCount), p => Assert.Equal(VoxelMapBase.Green, p.RGB));

		// A reference map fitted to another cloud has other edges, so it is refused.
		var boxOnly = TestClouds.Write(folder.File("box.las"), Box(1.05));
		// The box-only cloud covers a smaller extent than the comparison, so its map's grid edges
		// differ.
		Assert.True(calculator.ProcessSingleCloud(boxOnly, folder.File("box-binary.ply"), folder.File("box-index.ply"), null, 0.2, 1, out error), error);
		Assert.False(calculator.ProcessBothMaps("comparison", "reference", comparison, boxOnly,
			folder.File("comparison-index.ply"), folder.File("box-index.ply"), classified, "", "", out error));
		// The message is compared exactly, so any change to its wording fails this check.
		Assert.Equal("Voxel map parameter mismatch between files.", error);
	}

	[Fact]
	public void Cad2Scan_HalfOfTheModelBuiltGivesFiftyPercentAndColoursTheModel()
	{
		using var folder = new TestFolder();
		// built and notBuilt are the same block shifted 2 m in X, so each holds half of the
		// model's points.
		var built = TestClouds.Block(0.05, 0.8, 0.05, 0.8, 0.05, 0.8, 0.1);
		var notBuilt = TestClouds.Block(2.05, 2.8, 0.05, 0.8, 0.05, 0.8, 0.1);
		var model = TestClouds.Write(folder.File("model.las"), built.Concat(notBuilt).ToList());
		// The scan covers exactly the built block. Its startTime is the time the JSON's scanTime
		// must report.
		var scan = TestClouds.Write(folder.File("scan.las"), TestClouds.Block(0.05, 0.8, 0.05, 0.8, 0.05, 0.8, 0.1), startTime: 1_700_000_000);
		// The two trajectory positions sit 1.5 m up over the built part and share the scan's start
		// time.
		var trajectory = TestClouds.WriteTrajectory(folder.File("scan_traj.txt"), new[] { (0.0, 0.0, 1.5), (1.0, 0.0, 1.5) }, startTime: 1_700_000_000);
		var classified = folder.File("classified.las");
		var json = folder.File("build.json");
		var text = folder.File("build.txt");

		var calculator = new VoxelCad2ScanChangeMapCalcs(null, json, text);
		// The map paths are empty strings. The percentages and scan time go to the json and text
		// paths given to the constructor.
		Assert.True(calculator.ProcessBothClouds("model", "scan", model, scan, trajectory, classified, "", "", "", "",
			null, 0.2, 1, out string error), error);

		var result = JObject.Parse(File.ReadAllText(json));
		// Equal counts of built and unbuilt points give 50 and 50.
		Assert.Equal(50.0, (double)result["percentageComplete"]);
		Assert.Equal(50.0, (double)result["percentageIncomplete"]);
		Assert.StartsWith("2023-11-14T22:13:20", result["scanTime"].ToString(Newtonsoft.Json.Formatting.None).Trim('"'));
		Assert.Contains("percentage complete:", File.ReadAllText(text));

		var points = TestClouds.Read(classified);
		// The classified output holds the model's points in input order: the built block green,
		// then the unbuilt block grey.
		Assert.All(points.Take(built.Count), p => Assert.Equal(VoxelMapBase.Green, p.RGB));
		Assert.All(points.Skip(built.Count), p => Assert.Equal(VoxelMapBase.Grey, p.RGB));
	}
}
