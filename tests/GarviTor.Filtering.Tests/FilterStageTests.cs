/*
 * Builds single filter stages from parameter dictionaries, runs each on small hand-made clouds
 * through Run, and compares the indices of the points kept. The parameter verification methods are
 * checked with invalid settings alongside. One test reads a pipeline file instead and writes the
 * averaged grid thinning result to LAS, so it can check the values of the written points.
 */
using GarviTor.Spatial;
using GarviTor.Tools.CloudThinning.Common;
using GarviTor.Tools.NoiseFilter.Common;
using GarviTor.Tools.NormalSpaceFilter.Common;
using GarviTor.Tools.RadiusOutlierFilter.Common;
using GarviTor.Tools.RangeFiltering.Common;
using GarviTor.Tools.SORFilter.Common;
using GarviTor.Tools.TimeFilter.Common;
using GarviTor.Tools.TransientFilter.Common;
using GarviTor.Tools.UniformSpaceFilter.Common;
using static GarviTor.Filtering.Tests.TestData;

namespace GarviTor.Filtering.Tests;

/// <summary>
/// The rules of the pipeline's filter stages, each built from its pipeline parameters as the
/// pipeline's factory builds it and run behind its licence check.
/// </summary>
public class FilterStageTests : IDisposable
{
	private readonly TestData m_Data = new();

	public void Dispose() => m_Data.Dispose();

	/// <summary>
	/// Builds the dictionary that a stage factory takes; a repeated key makes ToDictionary throw.
	/// </summary>
	private static Dictionary<string, string> Parameters(params (string Key, string Value)[] pairs) => pairs.ToDictionary(p => p.Key, p => p.Value);

	/// <summary>
	/// Builds the cloud and classifier from the points, then returns the indices the stage keeps,
	/// which match positions in the input list.
	/// </summary>
	private static int[] Run(GarviTor.Classifiers.LicensedClassifier<PointCloudData> stage, IReadOnlyList<PointCloudPoint> points)
	{
		var (cloud, classifier) = Cloud(points);
		return RunStage(stage, ref cloud, classifier);
	}

	/// <summary>An 11 x 11 grid, 0.1 m apart, on the plane z = 0.</summary>
	private static List<PointCloudPoint> Plane()
	{
		// Point n sits at i = n / 11 and j = n % 11, so index 60 is the centre (0.5, 0.5).
		var points = new List<PointCloudPoint>();
		for (var i = 0; i <= 10; i++)
			for (var j = 0; j <= 10; j++)
				points.Add(Point(i * 0.1, j * 0.1, 0, points.Count));
		return points;
	}

	[Fact]
	public void TimeFilter_KeepsTheWindowOrItsOutsideInAbsoluteOrRelativeTime()
	{
		var points = Enumerable.Range(0, 6).Select(i => Point(i, 0, 0, 1000 + i)).ToList();

		var inside = TimeFilterProcessor.CreateTimeFilter(Parameters(("minTime", "1001"), ("maxTime", "1003")), null);
		// The window is inclusive at both ends, so 1001, 1002 and 1003 stay.
		Assert.Equal(new[] { 1, 2, 3 }, Run(inside, points));

		var outside = TimeFilterProcessor.CreateTimeFilter(Parameters(("minTime", "1001"), ("maxTime", "1003"), ("segmentationType", "Out")), null);
		Assert.Equal(new[] { 0, 4, 5 }, Run(outside, points));

		// Relative times count from the earliest point, 1000, so a minimum of 4 keeps 1004 and
		// 1005.
		var relative = TimeFilterProcessor.CreateTimeFilter(Parameters(("minTime", "4"), ("timeType", "Relative")), null);
		Assert.Equal(new[] { 4, 5 }, Run(relative, points));

		// An empty window, with the minimum equal to the maximum, and an unknown segmentation type
		// are both refused.
		Assert.False(TimeFilterProcessor.TimeFilterParameterVerification(Parameters(("minTime", "5"), ("maxTime", "5"))));
		Assert.False(TimeFilterProcessor.TimeFilterParameterVerification(Parameters(("segmentationType", "Both"), ("minTime", "1"))));
	}

	[Fact]
	public void RangeFilter_KeepsInclusiveRangesAndFallsBackToTheDefaultWhenReversed()
	{
		// Two samples (time, x, y, z) with the scanner still at the origin, so each point's range
		// is its x: 1, 2, 5, 8 and 130 m.
		var trajectory = m_Data.WriteTrajectory("traj.txt", (0, 0, 0, 0), (10, 0, 0, 0));
		var points = new[] { 1.0, 2, 5, 8, 130 }.Select((d, i) => Point(d, 0, 0, i)).ToList();

		var range = RangeFilter.CreateRangeFilter(Parameters(("trajectoryFilePath", trajectory), ("minRange", "2"), ("maxRange", "8")), null);
		// Both ends are inclusive, so the 2 m and 8 m points stay.
		Assert.Equal(new[] { 1, 2, 3 }, Run(range, points));

		var reversed = RangeFilter.CreateRangeFilter(Parameters(("trajectoryFilePath", trajectory), ("minRange", "8"), ("maxRange", "2")), null);
		// A reversed range is replaced by the default, which here keeps 1 to 8 m and drops the 130
		// m point.
		Assert.Equal(new[] { 0, 1, 2, 3 }, Run(reversed, points));

		// A missing trajectory file and a negative minimum both fail verification.
		Assert.False(RangeFilter.RangeFilterParameterVerification(Parameters(("trajectoryFilePath", m_Data.Path("none.txt")), ("maxRange", "8"))));
		Assert.False(RangeFilter.RangeFilterParameterVerification(Parameters(("trajectoryFilePath", trajectory), ("minRange", "-1"))));
	}

	[Fact]
	public void GridThinning_KeepsTheHighestPointOfEachCell()
	{
		var points = new[]
		{
			Point(0.2, 0.2, 1, 0), Point(0.7, 0.4, 3, 1), Point(0.5, 0.9, 2, 2), // cell (0, 0)
			Point(1.5, 0.5, 0, 3), Point(1.6, 0.6, -1, 4),                      // cell (1, 0)
		};

		var thinner = CloudThinningProcessor.ThinByGrid(Parameters(("selection", "HighestPoint"), ("gridDimensions", "2D"), ("gridSize", "1")), null);

		// With 1 m cells in 2D, z 3 is the highest in cell (0, 0) and z 0 is the highest in cell
		// (1, 0).
		Assert.Equal(new[] { 1, 3 }, Run(thinner, points));
		// The selection name must match exactly, so the spelling with a space is refused.
		Assert.False(CloudThinningProcessor.ThinByGridParameterVerification(Parameters(("selection", "Highest Point"), ("gridDimensions", "2D"), ("gridSize", "1"))));
	}

	[Fact]
	public void GridThinning_ByAverageWritesOneAveragedPointPerCellThroughThePipeline()
	{
		var input = m_Data.WriteLas("in.las", new[]
		{
			Point(0.2, 0.2, 1, 10, 100), Point(0.6, 0.4, 3, 20, 300), // cell (0, 0)
			Point(1.5, 0.5, 0, 30, 50),                              // cell (1, 0)
		});
		var output = m_Data.Path("averaged.las");
		var pipeline = m_Data.Path("pipeline.json");
		File.WriteAllText(pipeline, $"{{\"pipeline\": [\"{input}\", {{\"type\": \"garvitor.thinning.grid\", \"selection\": \"Average\", \"gridDimensions\": \"2D\", \"gridSize\": \"1\"}}, \"{output}\"]}}");

		Assert.True(GarviTor.Tools.DataCleaning.Common.DataCleaningUtilities.ReadPipelineFile(pipeline, out var inputFile, out var processes, out var outputFile, out var error), error);
		Assert.True(GarviTor.Tools.DataCleaning.Common.DataCleaningUtilities.VerifyPipelineData(processes!, out var dataTypes, out var extents, out error), error);
		Assert.True(GarviTor.Tools.DataCleaning.Common.DataCleaningReadWrites.ReadPointCloud(inputFile, dataTypes, null, extents, out var cloud, out var classifier, out error), error);
		var stage = CloudThinningProcessor.ThinByGrid(processes![0].Value, null);
		stage.SetClassifier(classifier);
		stage.InterpolatedData = Array.Empty<bool>();
		Assert.True(ProcessBehindTheCheck(stage, ref cloud, out error), error);
		// Written with an original length of 3, the number of input points.
		Assert.True(new GarviTor.Tools.DataCleaning.Common.DataCleaningProcessor(pipeline, null).WriteProcessedCloud(classifier, cloud, stage.InterpolatedData, 3, inputFile, outputFile, out error), error);

		var averaged = ReadLas(output).OrderBy(p => p.X).ToList();
		Assert.Equal(2, averaged.Count);
		// Cell (0, 0) averages its two points: x (0.2 + 0.6) / 2 = 0.4, y 0.3, z 2, time 15 and
		// intensity 200.
		Assert.Equal((0.4, 0.3, 2.0, 15.0, (ushort)200), (Math.Round(averaged[0].X, 3), Math.Round(averaged[0].Y, 3), Math.Round(averaged[0].Z, 3), averaged[0].GpsTime, averaged[0].Intensity));
		// The lone point of cell (1, 0) is written with its own values.
		Assert.Equal((1.5, 30.0), (Math.Round(averaged[1].X, 3), averaged[1].GpsTime));
	}

	[Fact]
	public void TransientFilter_DropsCellsSeenOnlyBrieflyAndKeepsSparseOnes()
	{
		var points = new[]
		{
			Point(0.1, 0.1, 0.1, 0), Point(0.2, 0.2, 0.2, 50), Point(0.3, 0.3, 0.3, 100), // seen over 100 s: kept
			Point(2.1, 0.1, 0.1, 40), Point(2.2, 0.2, 0.2, 41), Point(2.3, 0.3, 0.3, 42), // seen for 2 s: transient
			Point(4.1, 0.1, 0.1, 60),                                                  // below the populated threshold: kept
		};

		var transient = TransientFilterProcessor.CreateTransientFilter(Parameters(("gridSize", "1"), ("timeThresholdSeconds", "10"), ("populatedThreshold", "2")), null);

		// Indices 3 to 5 share the cell at x 2 and are the only points dropped.
		Assert.Equal(new[] { 0, 1, 2, 6 }, Run(transient, points));
	}

	[Fact]
	public void OutlierFilters_DropTheIsolatedPointAndKeepTheSurface()
	{
		var points = Plane();
		points.Add(Point(5, 5, 5, points.Count));
		// Every index but the last is on the surface; the last is the point added at (5, 5, 5).
		var surface = Enumerable.Range(0, points.Count - 1).ToArray();

		Assert.Equal(surface, Run(SORFilterProcessor.CreateSORFilter(Parameters(("neighbours", "8"), ("threshold", "1")), null), points));
		// Grid points lie 0.1 m apart, so even a corner point has two neighbours within 0.15 m,
		// while the outlier has none.
		Assert.Equal(surface, Run(RadiusOutlierFilterProcessor.CreateRadiusOutlierFilter(Parameters(("radius", "0.15"), ("neighbours", "2")), null), points));
		// Zero neighbours, and a radius without a neighbour count, are both refused.
		Assert.False(SORFilterProcessor.SORFilterParameterVerification(Parameters(("neighbours", "0"), ("threshold", "1"))));
		Assert.False(RadiusOutlierFilterProcessor.RadiusOutlierFilterParameterVerification(Parameters(("radius", "0.15"))));
	}

	[Fact]
	public void NoiseFilter_DropsAPointOffTheLocalPlane()
	{
		var points = Plane();
		points[60].Z = 0.3; // the centre of the grid

		// The raised centre point lies 0.3 m off the plane its neighbours share, beyond the 0.1 m
		// absolute threshold.
		var knn = NoiseFilterProcessor.CreateNoiseFilter(Parameters(("neighbours", "20"), ("absoluteThreshold", "0.1"), ("relativeThreshold", "0")), null);

		Assert.Equal(Enumerable.Range(0, points.Count).Where(i => i != 60), Run(knn, points));
		// With a radius, a point with too few neighbours searches twice as far.
		var radius = NoiseFilterProcessor.CreateNoiseFilter(Parameters(("radius", "0.25"), ("absoluteThreshold", "0.1"), ("relativeThreshold", "0")), null);
		Assert.Equal(Enumerable.Range(0, points.Count).Where(i => i != 60), Run(radius, points));
		// Neighbours and radius exclude each other, and the two thresholds go together.
		Assert.False(NoiseFilterProcessor.NoiseFilterParameterVerification(Parameters(("neighbours", "20"), ("radius", "0.2"))));
		Assert.False(NoiseFilterProcessor.NoiseFilterParameterVerification(Parameters(("neighbours", "20"), ("absoluteThreshold", "0.1"))));
	}

	[Fact]
	public void SpaceSamplingFilters_ThinTheSurfaceEvenly()
	{
		var points = Plane();
		// A second point 1 cm beside every grid point.
		points.AddRange(Plane().Select(p => Point(p.X + 0.01, p.Y, 0, p.GpsTime + 1000)));

		var uniform = Run(UniformSpaceFilterProcessor.CreateUniformSpaceFilter(Parameters(("voxelSize", "0.05")), null), points);
		Assert.Equal(121, uniform.Length);
		// Rounding x and y to 0.1 maps each kept point back to its grid location, so 121 distinct
		// locations mean one point kept per original point and its 1 cm neighbour.
		Assert.Equal(121, uniform.Select(i => (Math.Round(points[i].X, 1), Math.Round(points[i].Y, 1))).Distinct().Count());

		var normalSpace = NormalSpaceFilterProcessor.CreateNormalSpaceFilter(Parameters(("neighbours", "8"), ("sampleSize", "50"), ("xBins", "4"), ("yBins", "4"), ("zBins", "4")), null);
		// The normal space sampler returns exactly the 50 points asked for, out of 242.
		Assert.Equal(50, Run(normalSpace, points).Length);
		// A search radius and a neighbour count exclude each other.
		Assert.False(NormalSpaceFilterProcessor.NormalSpaceFilterParameterVerification(Parameters(("neighbours", "8"), ("searchRadius", "0.3"))));
	}
}
