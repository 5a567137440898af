/*
 * Writes small LAS files and a JSON pipeline file, runs the cleaning stages, and reads the output
 * LAS back to check which points survive and with what class. RunPipeline repeats the steps of the
 * processor's Process: read the pipeline, verify its stages, read the cloud, run each stage in
 * order on the shared cloud and classifier, then write. Only the final write goes through
 * DataCleaningProcessor itself, and one test calls Process to show it stops at the licence check.
 */
using GarviTor.Classifiers;
using GarviTor.Spatial;
using GarviTor.Tools.DataCleaning.Common;
using static GarviTor.Filtering.Tests.TestData;

namespace GarviTor.Filtering.Tests;

/// <summary>
/// The data cleaning tool's pipeline (057 → 149 DataCleaningProcessor) on a LAS file the test
/// writes. Each stage checks its licence before it runs, and no licence is found here, so the
/// pipeline is driven as Process joins its parts, with each stage starting behind its check.
/// </summary>
public class DataCleaningPipelineTests : IDisposable
{
	private readonly TestData m_Data = new();

	public void Dispose() => m_Data.Dispose();

	/// <summary>
	/// Points with GPS times 0..5: z 1, 20, 3, 4, -5, 6 and intensity 50, 500, 600, 700, 800, 900.
	/// </summary>
	private string WriteSixPoints(byte classOfLastPoint = 1) => m_Data.WriteLas("in.las", new[]
	{
		Point(0, 0, 1, 0, 50), Point(1, 0, 20, 1, 500), Point(2, 0, 3, 2, 600),
		Point(3, 0, 4, 3, 700), Point(4, 0, -5, 4, 800), Point(5, 0, 6, 5, 900, classOfLastPoint),
	});

	/// <summary>
	/// The pipeline array is the input path, then the stage objects passed in as raw JSON text,
	/// then the output path.
	/// </summary>
	private string WritePipeline(string input, string output, params string[] stages)
	{
		var path = m_Data.Path("pipeline.json");
		File.WriteAllText(path, $"{{\"pipeline\": [\"{input}\", {string.Join(", ", stages)}, \"{output}\"]}}");
		return path;
	}

	/// <summary>Process as it runs once every stage's licence check has passed.</summary>
	private static bool RunPipeline(string pipelineFile, out string errorMessage)
	{
		if (!DataCleaningUtilities.ReadPipelineFile(pipelineFile, out var inputFile, out var processes, out var outputFile, out errorMessage))
			return false;
		if (!DataCleaningUtilities.VerifyPipelineData(processes!, out var requiredDataTypes, out var extents, out errorMessage))
			return false;
		// Points in the first stage's ignored classes are left out as the cloud is read; with no
		// stages, null is passed.
		var classificationsToExclude = processes!.Count > 0 ? ClassifierParameters.GetIgnoredClassifications(processes.First().Value) : null;
		if (!DataCleaningReadWrites.ReadPointCloud(inputFile, requiredDataTypes, classificationsToExclude, extents, out var cloud, out var classifier, out errorMessage))
			return false;
		// Length before any stage shrinks the cloud, which the writer needs at the end.
		var originalLength = cloud.XValues.Length;
		// Interpolation flags start empty and pass from each stage to the next, then on to the
		// writer.
		var interpolated = Array.Empty<bool>();
		var processor = new DataCleaningProcessor(pipelineFile, null);
		LicensedClassifier<PointCloudData>? preceding = null;
		foreach (var stage in processes)
		{
			// From the second stage on, the excluded indices are switched from the previous
			// stage's ignored classes to this stage's, using the class the previous stage gave its
			// rejected points. A point reclassified into a class the next stage ignores therefore
			// bypasses that stage.
			if (preceding != null)
				classifier.UpdateExcludedIndicesByClassification(preceding.ClassificationsIgnored, ClassifierParameters.GetIgnoredClassifications(stage.Value), preceding.ReclassificationValue);
			// The stage's type key maps to a type ID, and the factory builds the stage from that
			// ID and the stage's parameters.
			var current = LicensedCleaningClassifierFactory.CreateClassifier(DataCleaningUtilities.ProcessStageTypeIDs[stage.Key], stage.Value, null);
			current.SetClassifier(classifier);
			current.InterpolatedData = interpolated;
			// A failing stage ends the pipeline with its error, and nothing is written.
			if (!ProcessBehindTheCheck(current, ref cloud, out errorMessage))
				return false;
			interpolated = current.InterpolatedData;
			preceding = current;
		}
		return processor.WriteProcessedCloud(classifier, cloud, interpolated, originalLength, inputFile, outputFile, out errorMessage);
	}

	[Fact]
	public void TwoStages_KeepOnlyThePointsBothPass()
	{
		var output = m_Data.Path("out/cleaned.las");
		var pipeline = WritePipeline(WriteSixPoints(), output,
			"{\"type\": \"garvitor.filters.elevation\", \"minElevation\": \"0\", \"maxElevation\": \"10\"}",
			"{\"type\": \"garvitor.filters.intensity\", \"minIntensity\": \"100\"}");

		Assert.True(RunPipeline(pipeline, out var error), error);

		// Elevation drops z 20 and -5; intensity then drops 50.
		Assert.Equal(new[] { 2.0, 3.0, 5.0 }, ReadLas(output).Select(p => p.GpsTime));
	}

	[Fact]
	public void ClassifyMode_WritesEveryPointAndGivesTheRejectedOnesTheRemovedClass()
	{
		var output = m_Data.Path("classified.las");
		var pipeline = WritePipeline(WriteSixPoints(), output,
			"{\"type\": \"garvitor.filters.elevation\", \"maxElevation\": \"10\", \"classifyOrRemove\": \"Classify\", \"removedClassification\": \"7\"}");

		Assert.True(RunPipeline(pipeline, out var error), error);

		// Only z 20 exceeds 10, and with no minimum the z −5 point stays class 1; sorting by time
		// lines each class up with its input point.
		Assert.Equal(new byte[] { 1, 7, 1, 1, 1, 1 }, ReadLas(output).OrderBy(p => p.GpsTime).Select(p => p.Classification));
	}

	[Fact]
	public void PointsGivenAClassThatBothStagesIgnore_BypassTheSecondStage()
	{
		var output = m_Data.Path("classified-twice.las");
		var pipeline = WritePipeline(WriteSixPoints(), output,
			"{\"type\": \"garvitor.filters.elevation\", \"maxElevation\": \"10\", \"classifyOrRemove\": \"Classify\", \"removedClassification\": \"7\", \"ignoredClassifications\": \"7\"}",
			"{\"type\": \"garvitor.filters.intensity\", \"minIntensity\": \"600\", \"classifyOrRemove\": \"Classify\", \"removedClassification\": \"8\", \"ignoredClassifications\": \"2,7\"}");

		Assert.True(RunPipeline(pipeline, out var error), error);

		// The z 20 point (intensity 500) keeps class 7; the intensity stage only classifies the 50.
		Assert.Equal(new byte[] { 8, 7, 1, 1, 1, 1 }, ReadLas(output).OrderBy(p => p.GpsTime).Select(p => p.Classification));
	}

	[Fact]
	public void OutputFileWithoutAFolder_IsWrittenToTheWorkingFolder()
	{
		var pipeline = WritePipeline(WriteSixPoints(), "bare.las", "{\"type\": \"garvitor.filters.elevation\", \"maxElevation\": \"10\"}");

		var folder = Directory.GetCurrentDirectory();
		// The output path has no folder, so it resolves against the current directory, which is
		// moved into the test folder and restored in finally.
		Directory.SetCurrentDirectory(m_Data.Folder);
		try
		{
			Assert.True(RunPipeline(pipeline, out var error), error);
		}
		finally
		{
			Directory.SetCurrentDirectory(folder);
		}

		// Only z 20 exceeds 10 and no minimum is set, so five of the six points remain.
		Assert.Equal(5, ReadLas(m_Data.Path("bare.las")).Count());
	}

	[Fact]
	public void IgnoredClassesBypassTheStagesAndExtentsCropTheCloud()
	{
		var output = m_Data.Path("cropped.las");
		var pipeline = WritePipeline(WriteSixPoints(classOfLastPoint: 2), output,
			"{\"type\": \"garvitor.cleaning.extents\", \"extents\": \"([0.5, 10], [-1, 1], [-10, 30])\"}",
			"{\"type\": \"garvitor.filters.elevation\", \"maxElevation\": \"4\", \"ignoredClassifications\": \"2\"}");

		Assert.True(RunPipeline(pipeline, out var error), error);

		// x 0 lies outside the extents; z 20 and 6 are above 4, but the z 6 point is class 2.
		Assert.Equal(new[] { 2.0, 3.0, 4.0, 5.0 }, ReadLas(output).Select(p => p.GpsTime).OrderBy(t => t));
	}

	[Fact]
	public void RelativeTimesCountFromTheEarliestPointOfTheCroppedCloud()
	{
		var input = m_Data.WriteLas("timed.las", Enumerable.Range(0, 6).Select(i => Point(i, 0, 0, 100 + i)));
		var output = m_Data.Path("timed-out.las");
		// A relative minimum of 2 counts from 101, the earliest time left after cropping, so times
		// from 103 on are kept.
		var pipeline = WritePipeline(input, output,
			"{\"type\": \"garvitor.cleaning.extents\", \"extents\": \"([0.5, 10], [-1, 1], [-1, 1])\"}",
			"{\"type\": \"garvitor.filters.time\", \"minTime\": \"2\", \"timeType\": \"Relative\"}");

		Assert.True(RunPipeline(pipeline, out var error), error);

		// The point at x 0 (time 100) is outside the extents, so the cloud starts at 101.
		Assert.Equal(new[] { 103.0, 104.0, 105.0 }, ReadLas(output).Select(p => p.GpsTime));
	}

	[Fact]
	public void Process_StopsAtTheFirstStagesLicenceCheck()
	{
		var output = m_Data.Path("never.las");
		var pipeline = WritePipeline(WriteSixPoints(), output, "{\"type\": \"garvitor.filters.elevation\", \"maxElevation\": \"10\"}");

		// Process runs the real licence checks; with no licence found it fails at the first stage,
		// before any output file exists.
		Assert.False(new DataCleaningProcessor(pipeline, null).Process(out var error));

		Assert.StartsWith("Cannot process due to licensing issue", error);
		Assert.False(File.Exists(output));
	}

	[Fact]
	public void Verification_RefusesUnknownStagesAndInvalidParametersBeforeReading()
	{
		// This input file is never written, so both errors show that verification runs before the
		// cloud is read.
		var input = m_Data.Path("missing.las");
		var unknown = WritePipeline(input, m_Data.Path("o.las"), "{\"type\": \"garvitor.filters.colour\"}");
		Assert.False(RunPipeline(unknown, out var error));
		Assert.Equal("Unidentifed process type in processing file.", error);

		// A minimum intensity above the maximum fails verification.
		var reversed = WritePipeline(input, m_Data.Path("o.las"), "{\"type\": \"garvitor.filters.intensity\", \"minIntensity\": \"900\", \"maxIntensity\": \"100\"}");
		Assert.False(RunPipeline(reversed, out error));
		Assert.Equal("Invalid Intensity Filter parameters.", error);
	}

	[Fact]
	public void UniformSpaceVoxelSize_IsReadWithADecimalPointInAnyCulture()
	{
		var output = m_Data.Path("out/thinned.las");
		var pipeline = WritePipeline(WriteSixPoints(), output, "{\"type\": \"garvitor.filters.uniformspace\", \"voxelSize\": \"0.5\"}");

		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// Under de-DE the point in "0.5" is not the decimal separator, so the six points kept
		// below depend on the voxel size being read with invariant rules.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Assert.True(RunPipeline(pipeline, out var error), error);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}

		// The points lie 1 apart, so 0.5 voxels keep every one of them.
		Assert.Equal(6, ReadLas(output).Count());
	}
}
