using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GarviTor.Classifiers;
using GarviTor.General.Extensions;
using GarviTor.General.Logging;
using GarviTor.Licensing;
using GarviTor.Licensing.Utilities;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZ;
using laszip.net;
namespace GarviTor.Tools.DataCleaning.Common;

/// <summary>
/// Runs a pipeline file: verifies every stage, reads the cloud once, applies each stage in order on
/// a shared classifier, then writes the result.
/// </summary>
public class DataCleaningProcessor
{
	private readonly string m_JsonFileIn;
	private readonly string m_TrustedStorage;
	private readonly Logger m_Logger;

	public DataCleaningProcessor(string jsonFileIn, Logger logger)
	{
		m_JsonFileIn = jsonFileIn;
		m_Logger = logger;
	}

	public bool Process(out string errorMessage)
	{
		//Read the pipeline file and determine the sequence of events to run
		if (!DataCleaningUtilities.ReadPipelineFile(m_JsonFileIn, out var inputFile, out var processes, out var outputFile, out errorMessage))
			return false;

		//Check the parameters of the process are valid and not empty or null
		if (!DataCleaningUtilities.VerifyPipelineData(processes, out var requiredDataTypes, out var constrainedExtents, out errorMessage))
			return false;

		m_Logger?.Info("Pipeline file verified...");

		//Determine which points to keep and extract them into a classifier
		byte[] classificationsToExclude = null;
		if (processes.Count > 0)
			classificationsToExclude = ClassifierParameters.GetIgnoredClassifications(processes.First().Value);

		//Read in the point cloud data and create the initial classifier
		if (!DataCleaningReadWrites.ReadPointCloud(inputFile, requiredDataTypes, classificationsToExclude, constrainedExtents, out var pointCloudData, out var currentClassifier, out errorMessage, m_Logger))
			return false;

		// Captured before any stage runs, since stages that interpolate can grow the arrays and
		// the writer compares against this length.
		var numberOfOriginalPoints = pointCloudData.XValues.Length;

		m_Logger?.Info("");

		//Create the classifications for the whole point cloud 
		var interpolatedPoints = Array.Empty<bool>();
		LicensedClassifier<PointCloudData> precedingProcessor = null;

		//For each process stage identified load the state from the processes map
		foreach (var processStage in processes)
		{
			//Check if we need to write an intermediate lasz file
			if (s_ProcessStageTypeIDs[processStage.Key] == ProcessStage.WriteLasz)
			{
				//Write out to lasz file
				m_Logger?.Info("Starting intermediate lasz write...");
				if (!WriteProcessedCloud(currentClassifier, pointCloudData, interpolatedPoints, numberOfOriginalPoints, inputFile, processStage.Value["path"], out errorMessage))
					return false;
				m_Logger?.Info("");
				continue;
			}

			//Update the current excluded classifications with the upcoming set of ignored points
			UpdateExcluded(precedingProcessor, processStage, currentClassifier);

			//Check if there is any point to processing this filter
			if (currentClassifier.ActiveIndicesCount < 1)
			{
				m_Logger?.Info($"No cloud points for process {s_ProcessStageTypeIDs[processStage.Key]}...");
				continue;
			}

			//Create the processor
			var currentProcessor = LicensedCleaningClassifierFactory.CreateClassifier(s_ProcessStageTypeIDs[processStage.Key], processStage.Value, m_Logger);
			if (currentProcessor == null)
			{
				errorMessage = "Could not create processor.";
				return false;
			}

			//Inform the calculator to keep the previous interpolations so they can be used in calculations
			currentProcessor.SetClassifier(currentClassifier);
			// Earlier interpolation flags are passed in and read back afterwards so each stage
			// builds on the ones before.
			currentProcessor.InterpolatedData = interpolatedPoints;

			//Now apply the filters to the point cloud
			var stageStartTime = DateTime.Now;
			if (!currentProcessor.DoProcessing(m_TrustedStorage, AppLicensingProperties.ReleaseDate, ref pointCloudData, ref errorMessage))
				return false;
			interpolatedPoints = currentProcessor.InterpolatedData;

			//Ensure there are not any duplicate indices in the active indices
			if (ContainsDuplicates(currentClassifier.ActiveIndices, currentClassifier.ActiveIndicesCount))
			{
				errorMessage = $"Duplicate indices have been found after filter {processStage.Key}";
				return false;
			}

			m_Logger?.Info("Filter complete. " + stageStartTime.FormatProcessingTime("Elapsed time"));
			m_Logger?.Info("");

			//The current processor becomes the prior processor
			precedingProcessor = currentProcessor;
		}

		// The final write uses the pipeline's output file, after any intermediate writes.
		return WriteProcessedCloud(currentClassifier, pointCloudData, interpolatedPoints, numberOfOriginalPoints, inputFile, outputFile, out errorMessage);
	}

	/// <summary>
	/// Writes active and excluded points together in ascending index order; fails if both sets are
	/// empty.
	/// </summary>
	public bool WriteProcessedCloud(Classifier classifier, PointCloudData pointCloudData, bool[] interpolatedData, 
		int originalLength, string inputFile, string outputFile, out string errorMessage)
	{

		//Construct the array of indices to write to file
		var indicesToWrite = new int[classifier.ActiveIndicesCount + classifier.ExcludedIndicesCount];
		Array.Copy(classifier.ActiveIndices, indicesToWrite, classifier.ActiveIndicesCount);
		Array.Copy(classifier.ExcludedIndices, 0, indicesToWrite, classifier.ActiveIndicesCount,
			classifier.ExcludedIndicesCount);
		// Sorting puts indices back in file order after filters may have reordered them.
		Array.Sort(indicesToWrite);

		//If the processed data is not an empty set write the output file
		if (classifier.ActiveIndicesCount + classifier.ExcludedIndicesCount < 1)
		{
			errorMessage = "No remaining points to write to file.";
			return false;
		}

		//Update the final set classifications in the point cloud so they are written to file
		pointCloudData.Classifications = classifier.Classifications;

		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outputFile)));

		//If interpolated points are present then do not update the offsets and extents
		if (interpolatedData.Length != 0)
		{
			if (!DataCleaningReadWrites.WritePointCloud(pointCloudData, indicesToWrite, interpolatedData, originalLength,
				inputFile, outputFile, out errorMessage, m_Logger, false))
				return false;
		}
		else
		{
			if (!DataCleaningReadWrites.WritePointCloud(classifier, indicesToWrite, inputFile, outputFile, out errorMessage, m_Logger))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Moves points between active and excluded sets when the ignored classes differ between the
	/// last filter and the next one.
	/// </summary>
	private void UpdateExcluded(LicensedClassifier<PointCloudData> previousProcessor, KeyValuePair<string, Dictionary<string, string>> nextProcessStage, Classifier classifier)
	{
		//If there is no previous Processor the original file is still unprocessed and contains default points only
		if (previousProcessor == null)
			return;

		classifier.UpdateExcludedIndicesByClassification(previousProcessor.ClassificationsIgnored,
			ClassifierParameters.GetIgnoredClassifications(nextProcessStage.Value),
			previousProcessor.ReclassificationValue);
	}

	//Check there are no duplicate indices
	public bool ContainsDuplicates(int[] nums, int count)
	{
		var seenValues = new HashSet<int>();
		for (var i = 0; i < count; i++)
		{
			if (!seenValues.Add(nums[i]))
				return true;
		}
		return false;
	}

	//Maps stage name to an enum
	private static readonly ReadOnlyDictionary<string, ProcessStage> s_ProcessStageTypeIDs = new(new Dictionary<string, ProcessStage>
	{
		{ "garvitor.cleaning.extents", ProcessStage.Extents },
		{ "garvitor.thinning.grid", ProcessStage.ThinByGrid },
		{ "garvitor.filters.range", ProcessStage.RangeFilter },
		{ "garvitor.filters.SOR", ProcessStage.SORFilter },
		{ "garvitor.filters.noise", ProcessStage.NoiseFilter },
		{ "garvitor.filters.intensity", ProcessStage.IntensityFilter },
		{ "garvitor.filters.elevation", ProcessStage.ElevationFilter },
		{ "garvitor.filters.nonuniformspace", ProcessStage.NormalSpaceFilter },
		{ "garvitor.filters.uniformspace", ProcessStage.UniformSpaceFilter },
		{ "garvitor.filters.radiusoutlier", ProcessStage.RadiusOutlierFilter },
		{ "garvitor.filters.transient", ProcessStage.TransientFilter },
		{ "garvitor.filters.time", ProcessStage.TimeFilter },
		{ "garvitor.filters.edge", ProcessStage.EdgeFilter },
		{ "garvitor.filters.smooth", ProcessStage.CloudSmoother },
		{ "garvitor.lasz.write", ProcessStage.WriteLasz }
	});
}
