/*
 * Turns a JSON pipeline file into the inputs a cleaning run needs. ReadPipelineFile checks the
 * file and parses it into an input path, an ordered list of named stages with string parameters,
 * and an output path. VerifyPipelineData then walks that list and rejects unknown stage names or
 * bad parameters. It merges the point attributes each stage needs, so the LAZ reader loads only
 * those, and it pulls out the extents stage as a read-time constraint. The stage list is changed
 * in place, so afterwards callers see it without the extents entry.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GarviTor.Licensing;
using GarviTor.Pipelines;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Tools.CloudSmoother.Common;
using GarviTor.Tools.CloudThinning.Common;
using GarviTor.Tools.EdgeFilter.Common;
using GarviTor.Tools.ElevationFilter.Common;
using GarviTor.Tools.IntensityFilter.Common;
using GarviTor.Tools.NoiseFilter.Common;
using GarviTor.Tools.NormalSpaceFilter.Common;
using GarviTor.Tools.RadiusOutlierFilter.Common;
using GarviTor.Tools.RangeFiltering.Common;
using GarviTor.Tools.SORFilter.Common;
using GarviTor.Tools.TimeFilter.Common;
using GarviTor.Tools.TransientFilter.Common;
using GarviTor.Tools.UniformSpaceFilter.Common;
using GarviTor.Utilities.FileHandling;
namespace GarviTor.Tools.DataCleaning.Common;

public static class DataCleaningUtilities
{
	/// <summary>
	/// If the file fails validation, all three outputs come back null. Otherwise they hold whatever
	/// PipelineReader filled in.
	/// </summary>
	public static bool ReadPipelineFile(string jsonFileIn, out string? inputFile, out List<KeyValuePair<string, Dictionary<string, string>>>? processes, out string? outputFile, out string errorMessage)
	{
		//Verify the file exists then read the user supplied values
		if (!FileUtilities.ValidateFileForReading(jsonFileIn, "JSON processing", out errorMessage))
		{
			inputFile = null;
			processes = null;
			outputFile = null;
			return false;
		}
		// The outputs are cleared before the call because they are passed on by ref, which needs
		// them definitely assigned.
		inputFile = null;
		processes = null;
		outputFile = null;
		if (!PipelineReader.ReadPipelineFile(jsonFileIn, ref inputFile, ref processes, ref outputFile, ref errorMessage))
			return false;

		return true;
	}

	/// <summary>
	/// Stops at the first bad stage, leaving requiredDataTypes partly built and errorMessage set.
	/// On success requiredDataTypes always begins with Classification.
	/// </summary>
	public static bool VerifyPipelineData(List<KeyValuePair<string, Dictionary<string, string>>> processes,
	out List<LasPointDataTypes> requiredDataTypes, out ThreeDRange? constraintExtents, out string errorMessage)
	{
		// Every output is assigned up front so that each early return leaves defined values, and
		// constraintExtents stays null when there is no extents stage.
		errorMessage = "";
		constraintExtents = null;
		// The extents stage is only remembered here and removed after the loop, because removing
		// it from the list while foreach enumerates it would throw.
		KeyValuePair<string, Dictionary<string, string>> extentsKeyAndParameters = default;

		//Calculate the set of required data types so we read only what is needed from the LAZ files
		requiredDataTypes = new List<LasPointDataTypes> { LasPointDataTypes.Classification };

		//For each process ensure there process type is identified and its parameters are valid
		foreach (var processStage in processes)
		{
			//Pull out the type and the parameters of the process
			var processKey = processStage.Key;

			// Stage names are matched exactly, including case, so for example garvitor.filters.sor
			// is rejected while garvitor.filters.SOR is accepted.
			if (!ProcessStageTypeIDs.ContainsKey(processKey))
			{
				// The default case uses the same message, so an unknown name and an unhandled
				// stage read the same to the caller.
				errorMessage = "Unidentifed process type in processing file.";
				return false;
			}

			//Check the parameters of the process are valid and not empty or null
			switch (ProcessStageTypeIDs[processKey])
			{
				case ProcessStage.Extents:
					{
						// If more than one extents stage appears, each one is checked, and the
						// last one both sets constraintExtents and is the one removed.
						if (!ExtractExtents(processStage.Value, out constraintExtents))
						{
							// The parse detail is not kept, so only this generic message reaches
							// the caller.
							errorMessage = "Invalid extents.";
							return false;
						}
						//Store the extents process to remove after the parsing
						extentsKeyAndParameters = processStage;
						break;
					}
				case ProcessStage.ThinByGrid:
					{
						if (!CloudThinningProcessor.ThinByGridParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Thin by Grid parameters.";
							return false;
						}

						// Every filter stage follows the same pattern: its processor's static
						// check validates the raw parameter strings, and then that processor's
						// RequiredDataTypes are merged in.
						AddRequiredDataTypes(CloudThinningProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.RangeFilter:
					{
						if (!RangeFilter.RangeFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Range Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(RangeFilter.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.SORFilter:
					{
						if (!SORFilterProcessor.SORFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid SOR Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(SORFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.NoiseFilter:
					{
						if (!NoiseFilterProcessor.NoiseFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Noise Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(NoiseFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.IntensityFilter:
					{
						if (!IntensityFilterProcessor.IntensityFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Intensity Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(IntensityFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.ElevationFilter:
					{
						if (!ElevationFilterProcessor.ElevationFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Elevation Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(ElevationFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.NormalSpaceFilter:
					{
						if (!NormalSpaceFilterProcessor.NormalSpaceFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Non-Uniform Space Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(NormalSpaceFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.UniformSpaceFilter:
					{
						if (!UniformSpaceFilterProcessor.UniformSpaceFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Uniform Space Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(UniformSpaceFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.RadiusOutlierFilter:
					{
						if (!RadiusOutlierFilterProcessor.RadiusOutlierFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Radius Outlier Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(RadiusOutlierFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.TransientFilter:
					{
						if (!TransientFilterProcessor.TransientFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Transient Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(TransientFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.TimeFilter:
					{
						if (!TimeFilterProcessor.TimeFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Time Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(TimeFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.EdgeFilter:
					{
						if (!EdgeFilterProcessor.EdgeFilterParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Edge Filter parameters.";
							return false;
						}

						AddRequiredDataTypes(EdgeFilterProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.CloudSmoother:
					{
						if (!CloudSmootherProcessor.CloudSmootherParameterVerification(processStage.Value))
						{
							errorMessage = "Invalid Cloud Smoother parameters.";
							return false;
						}

						AddRequiredDataTypes(CloudSmootherProcessor.RequiredDataTypes, requiredDataTypes);
						break;
					}
				case ProcessStage.WriteLasz:
					{
						// An intermediate write stage must name a valid file location under its
						// path parameter, and it adds no data types.
						if (!FileUtilities.ValidateFilePath(processStage.Value["path"], "intermediate output", ref errorMessage))
							return false;

						break;
					}
				// Reached only if ProcessStageTypeIDs maps a name to a stage that has no case
				// here.
				default:
					errorMessage = "Unidentifed process type in processing file.";
					return false;
			}
		}

		//Remove the extents values after the process has been determined
		if (!extentsKeyAndParameters.Equals(default(KeyValuePair<string, Dictionary<string, string>>)))
			processes.Remove(extentsKeyAndParameters);

		// Example: a pipeline of extents, thin-by-grid and write stages is left here with only the
		// last two, and constraintExtents holds the parsed box.
		return true;
	}

	/// <summary>
	/// Merges without duplicates and keeps first-seen order, e.g. [XYZ, GpsTime] merged into
	/// [Classification, XYZ] gives [Classification, XYZ, GpsTime].
	/// </summary>
	private static void AddRequiredDataTypes(LasPointDataTypes[] newDataTypes, List<LasPointDataTypes> compilation)
	{
		foreach (var type in newDataTypes)
		{
			if (!compilation.Contains(type))
				compilation.Add(type);
		}
	}

	//Expects a single extents parameter, returns false if it is missing or invalid
	private static bool ExtractExtents(Dictionary<string, string> parameterPairs, out ThreeDRange? containtExtents)
	{
		containtExtents = null;

		// An extents stage must carry exactly one parameter, so a null map, an empty map or a map
		// with several entries all fail.
		if (parameterPairs == null || parameterPairs.Count != 1)
			return false;
		var firstPair = parameterPairs.First();

		//Check the keys and values are not null and contain a parameters and a value
		if (string.IsNullOrEmpty(firstPair.Key) || string.IsNullOrEmpty(firstPair.Value))
			return false;

		if (firstPair.Key == s_Extents)
		{
			// A null result is treated as text that could not be parsed, and the stage fails.
			var extents = ThreeDRange.FromPipelineString(firstPair.Value);
			if (extents == null)
				return false;
			containtExtents = extents;
		}

		return true;
	}

	/// <summary>
	/// The only parameter key from which ExtractExtents builds a constraint.
	/// </summary>
	private static readonly string s_Extents = "extents";

	//Maps stage name to an enum
	public static readonly ReadOnlyDictionary<string, ProcessStage> ProcessStageTypeIDs = new (new Dictionary<string, ProcessStage>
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
