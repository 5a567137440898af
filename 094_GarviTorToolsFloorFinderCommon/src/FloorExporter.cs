/*
 * Finds the floors of a scan, cuts a horizontal slice of the point cloud for each one, turns each
 * slice into LAZ, GeoTIFF and/or PNG files, and writes a floors.json file describing them.
 * ExtractFloors first uses CheckProcessingResources to decide which steps can run. It then uses
 * FloorCentreFinder to locate the floors and FloorHeightFinder to measure floor heights when
 * asked. Each floor then goes, in parallel, through slice, rasterise, scale bar, PNG and
 * world-file scaling. Every produced file is recorded in m_OutputFiles, which the JSON writer
 * receives. DetermineExitCode folds the outcome into a bit-flag integer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.Connect.ApplicationInfo;
using GarviTor.GDAL;
using GarviTor.General.Extensions;
using GarviTor.PDAL;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;

namespace GarviTor.Tools.FloorFinder.Common
{
	public class FloorExporter
	{
		/// <summary>
		/// Connect subfolder searched for the scale bar rasters; the same name is passed as both
		/// folder arguments.
		/// </summary>
		private const string s_ScalebarFolder = "images";
		/// <summary>
		/// Left at its default of 0; together with the maximum of 3 it is the distance range handed
		/// to every FindFloorHeight call.
		/// </summary>
		private double s_MinFloorDistanceFromScanner;
		private double s_MaxFloorDistanceFromScanner = 3;
		
		private readonly string m_ZebTrajectoryFileIn;
		private readonly string m_PointCloudFileIn;
		private readonly string m_OutputFolder;
		private readonly FloorExporterOptions m_Options;
		/// <summary>
		/// Defaults that the constructor replaces only when it receives a non-null argument.
		/// </summary>
		private readonly double? m_CubeSize = 0.15;
		private readonly uint? m_PopulatedThreshold = 20;
		private readonly Action<string> m_ProgressUpdate;
		private readonly Action<string> m_OnWarningOrError;
		
		/// <summary>
		/// Keys are the FloorCentres keys, and every list is created before the parallel stage.
		/// Lists grow through AddOutputFile and shrink through RemoveOutputFile, so an intermediate
		/// file that is later deleted drops out of the JSON.
		/// </summary>
		private Dictionary<string, List<string>> m_OutputFiles; // this will contain relative (to output folder) path names (tfw and pgw added)

		public class FloorExporterOptions
		{
			public FloorExporterOptions()
			{
				OutputFileFormats = new List<OutputFormat>();
			}

			/// <summary>
			/// DecimationRate, NormalNeighbours and TrajectorySubsampleRate are only forwarded to
			/// FloorCentreFinder.
			/// </summary>
			public uint DecimationRate { get; set; } = 1;
			public uint NormalNeighbours { get; set; } = 100;
			public uint TrajectorySubsampleRate { get; set; } = 1;

			public static RasterScale DefaultRasterScale => RasterScale.Metres;
			public static PngColour DefaultPngColour => PngColour.White;

			private string m_OutputFilePrefix;
			public List<OutputFormat> OutputFileFormats { get; set; }

			public string OutputFilePrefix
			{
				get => m_OutputFilePrefix;
				// The getter returns the changed value, so setting "site" stores "site-", and null
				// or empty stores "". Setting "site-" stores "site--". The prefix starts the slice
				// file names and floors.json.
				set => m_OutputFilePrefix = string.IsNullOrEmpty(value) ? "" : value + "-";
			}

			/// <summary>
			/// Thickness and centre offset define the slice for both the LAZ pipeline and the JSON
			/// output.
			/// </summary>
			public double SliceThickness { get; set; } = 1.5;
			public double SliceCentreOffset { get; set; }

			/// <summary>
			/// Scale bars exist only for the 0.005 and 0.01 values, and the chosen value is also
			/// part of the scale bar file name.
			/// </summary>
			public double RasterResolutionMetres { get; set; } = 0.005;
			public RasterScale RasterScale { get; set; } = DefaultRasterScale;
			public PngColour PngColour { get; set; } = DefaultPngColour;
			
			/// <summary>
			/// Turns on per-floor height finding (FloorHeightFindingRequested); the JSON is then
			/// written by JsonFloorFileHandler instead of FloorCentreFinder.
			/// </summary>
			public bool SliceOffsetHeightFromFloor;
			/// <summary>
			/// The first floor's height is measured once and passed to each slice as the height to
			/// subtract.
			/// </summary>
			public bool OffsetHeightByGroundFloor;
			public bool ReduceNoise { get; set; }
			public bool MakeSquare { get; set; }
			public bool AddScaleBar { get; set; }
			public bool PngNotTransparent { get; set; }
			public bool SingleFloor { get; set; }

			/// <summary>
			/// Each name is lowercased and matched against the Description attributes. Names that
			/// do not match are dropped without a message. A repeated name adds the format twice,
			/// which the Contains checks ignore.
			/// </summary>
			public void SetOutputFormats(List<string> formats)
			{
				OutputFileFormats.Clear();

				foreach (var f in formats)
				{
					var s = f.ToLower();

					var format = OutputFormat.Laz;
					if (s.EnumValueFromDescription(ref format))
					{
						OutputFileFormats.Add(format);
					}
				}
			}

			/// <summary>
			/// An unmatched value leaves the current scale unchanged rather than resetting it.
			/// </summary>
			public void SetRasterScale(string value)
			{
				var v = value.ToLower();
				var scale = DefaultRasterScale;
				if (v.EnumValueFromDescription(ref scale))
				{
					RasterScale = scale;
				}
			}

			public void SetPngColour(string value)
			{
				var v = value.ToLower();
				var black = DefaultPngColour;
				if (v.EnumValueFromDescription(ref black))
				{
					PngColour = black;
				}
			}

			/// <summary>
			/// Preset that replaces any earlier format list with PNG alone and fixes resolution,
			/// colour and layout options.
			/// </summary>
			public void SetFloorPlannerOptions()
			{
				OutputFileFormats = new List<OutputFormat>(){ OutputFormat.Png };
				RasterResolutionMetres = 0.01;
				RasterScale = RasterScale.Metres;
				ReduceNoise = true;
				MakeSquare = true;
				AddScaleBar = true;
				PngNotTransparent = true;
				PngColour = PngColour.Black;
			}
		}

		/// <summary>
		/// Keys of the step maps: CheckProcessingResources marks which steps run, and each floor
		/// reports which of them succeeded.
		/// </summary>
		public enum SliceProcessingStep
		{
			FindFloorHeight,
			SliceLaz,
			CreateTiff,
			AddScaleBar,
			CreatePng,
			ScaleRaster,
		}
		
		/// <summary>
		/// The Description texts serve both for parsing user input in SetOutputFormats and for
		/// listing choices in OutputFormatOptions.
		/// </summary>
		public enum OutputFormat
		{
			[Description("png")] Png,
			[Description("laz")] Laz,
			[Description("tiff")] Tiff, 
		}

		/// <summary>
		/// Yields "png", "laz" and "tiff" in declaration order.
		/// </summary>
		public static IEnumerable<string> OutputFormatOptions =>
			((OutputFormat[])Enum.GetValues(typeof(OutputFormat))).Select(o => o.Description());

		public enum RasterScale
		{
			[Description("m")] Metres,
			[Description("mm")] Millimetres,
			[Description("in")] Inches,
			[Description("ft")] Feet,
			[Description("usft")] UsFeet,
		}

		public static IEnumerable<string> RasterScaleOptions =>
			((RasterScale[])Enum.GetValues(typeof(RasterScale))).Select(o => o.Description());

		public enum PngColour
		{
			[Description("white")] White,
			[Description("black")] Black,
		}

		public static IEnumerable<string> PngColourOptions =>
			((PngColour[])Enum.GetValues(typeof(PngColour))).Select(o => o.Description());
		
		/// <summary>
		/// cubeSize and populatedThreshold may be null to keep the 0.15 and 20 defaults; both
		/// callbacks may be null because every call uses ?.Invoke.
		/// </summary>
		public FloorExporter(string zebTrajectoryFileIn, string pointCloudFileIn, string outputFolder, FloorExporterOptions options, 
			double? cubeSize, uint? populatedThreshold, Action<string> onProgressUpdate, Action<string> onWarningOrError)
		{
			m_ZebTrajectoryFileIn = zebTrajectoryFileIn;
			m_PointCloudFileIn = pointCloudFileIn;
			m_OutputFolder = outputFolder;
			m_Options = options;
			if (cubeSize != null)
			{
				m_CubeSize = cubeSize;
			}
			if (populatedThreshold != null)
			{
				m_PopulatedThreshold = populatedThreshold;
			}
			m_ProgressUpdate = onProgressUpdate;
			m_OnWarningOrError = onWarningOrError;
		}

		private bool FloorHeightFindingRequested => m_Options.SliceOffsetHeightFromFloor;
		/// <summary>
		/// PNG counts as a TIFF request because the PNG is rendered from the GeoTIFF.
		/// </summary>
		private bool TiffRequested => m_Options.OutputFileFormats.Contains(OutputFormat.Png) || m_Options.OutputFileFormats.Contains(OutputFormat.Tiff);
		private bool ScaleBarRequested => TiffRequested && m_Options.AddScaleBar;
		private bool PngRequested => m_Options.OutputFileFormats.Contains(OutputFormat.Png);
		/// <summary>
		/// Scaling is needed only for non-metre units, and only when some raster will exist.
		/// </summary>
		private bool RasterScalingRequested => TiffRequested && m_Options.RasterScale != FloorExporterOptions.DefaultRasterScale;
		
		/// <summary>
		/// Returns the bit-flag code from DetermineExitCode. Early returns pass no per-floor
		/// results, so any requested output is then counted as failed. errorMessage holds the text
		/// of the last stage that set it.
		/// </summary>
		public int ExtractFloors(out string errorMessage)
		{
			double? scannerHeightAtFloor0;
			errorMessage = "";
			bool floorsFound = false; // successfully found floors
			bool jsonCreated = false; // successfully created json file
			
			// Must run first: the returned map decides which steps run for each floor, and the
			// scale bar entry may be switched off below.
			var processingSteps = CheckProcessingResources();

			Directory.CreateDirectory(m_OutputFolder);

			var floorCentreFinder = new FloorCentreFinder(m_ZebTrajectoryFileIn, m_PointCloudFileIn, m_Options.SingleFloor,
				m_Options.DecimationRate, m_Options.TrajectorySubsampleRate, m_Options.NormalNeighbours,
				m_Options.MakeSquare, m_OutputFolder, m_ProgressUpdate);
			
			if (!floorCentreFinder.FindFloorCentresAndYaw(m_Options.SliceCentreOffset, m_Options.SliceThickness, out errorMessage))
			{
				return DetermineExitCode(floorsFound, jsonCreated);
			}

			floorsFound = true;

			// Prefilling one empty list per floor lets AddOutputFile index by key without a
			// missing-key failure inside the parallel stage.
			m_OutputFiles = floorCentreFinder.FloorCentres.ToDictionary(x => x.Key, x => new List<string>());

			var scaleBarFile = "";
			if(processingSteps[SliceProcessingStep.AddScaleBar]){
				// scale bar files are only available for 0.01 and 0.005 resolutions
				if (m_Options.RasterResolutionMetres == 0.005 || m_Options.RasterResolutionMetres == 0.01)
				{
					scaleBarFile = AttemptToGetScaleBar();
				}

				if (string.IsNullOrEmpty(scaleBarFile))
				{
					// Disabling the step leaves AddScaleBar out of every floor's result map.
					// Because ScaleBarRequested still holds, DetermineExitCode then reports the
					// scale bar as failed.
					processingSteps[SliceProcessingStep.AddScaleBar] = false;
				}
			}

			var heightFinder = new FloorHeightFinder(floorCentreFinder.DecimatedCloudPointXs, floorCentreFinder.DecimatedCloudPointYs, floorCentreFinder.DecimatedCloudPointZs, floorCentreFinder.CloudNormals,
				m_CubeSize, m_PopulatedThreshold, m_ProgressUpdate);

			// The voxel map is built only when some floor height will be searched for.
			if (m_Options.OffsetHeightByGroundFloor || FloorHeightFindingRequested)
			{
				m_ProgressUpdate?.Invoke("Creating voxel map of cloud...");
				if (!heightFinder.CreateVoxelMap(out errorMessage))
				{
					return DetermineExitCode(floorsFound, jsonCreated);
				}
			}

			var floorHeights = new Dictionary<string, double>(floorCentreFinder.FloorCentres.Count);

			scannerHeightAtFloor0 = null;
			
			if (m_Options.OffsetHeightByGroundFloor)
			{
				// The ground floor is the first entry of FloorCentres. A key such as "2" is shown
				// as "floor 2", while a key already starting with "floor" is kept.
				var floorID = floorCentreFinder.FloorCentres.First().Key;
				var floorName = floorID.StartsWith("floor") ? floorID : "floor " + floorID;

				if (!heightFinder.FindFloorHeight(floorName, floorCentreFinder.FloorCentres.First().Value, s_MinFloorDistanceFromScanner,
					s_MaxFloorDistanceFromScanner, out var heightAtFloor0, out var heightMessage))
				{
					// Returns with floors found but no JSON, giving exit code 2 plus 4 if outputs
					// were requested.
					return DetermineExitCode(floorsFound, jsonCreated);
				}

				scannerHeightAtFloor0 = heightAtFloor0;
			}

			// Floors are processed in parallel, so progress messages interleave and the result
			// order is not tied to FloorCentres order. Each worker returns its own step map.
			var processingSuccess = floorCentreFinder.FloorCentres.AsParallel().Select(x =>
			{
				// Only enabled steps are kept, each starting false. For example, {SliceLaz: true,
				// CreateTiff: true, ScaleRaster: false} becomes {SliceLaz: false, CreateTiff:
				// false}. A step left false after an early return counts as a failure.
				var successfulSteps = processingSteps.Where(p => p.Value).ToDictionary(p => p.Key, p => !p.Value);
				var floorName = x.Key;
				if(!floorName.StartsWith("floor")) floorName = "floor "+ floorName;
				var floorHeight = x.Value;
				var message = "";

				if (FloorHeightFindingRequested)
				{
					// Reuses the ground-floor height found before the loop instead of searching
					// again; the KeyValuePair comparison matches both key and value.
					if (m_Options.OffsetHeightByGroundFloor && x.Equals(floorCentreFinder.FloorCentres.First()))
					{
						floorHeight = scannerHeightAtFloor0.Value;
					}
					else
					{
						m_ProgressUpdate?.Invoke($"Finding height of floor plane for {floorName}...");

						if (!heightFinder.FindFloorHeight(floorName, x.Value, s_MinFloorDistanceFromScanner,
							s_MaxFloorDistanceFromScanner, out floorHeight, out message))
						{
							m_OnWarningOrError?.Invoke(message);
							return successfulSteps;
						}
					}
					// floorHeights is shared by all workers, so additions are serialised.
					lock (floorHeights)
					{
						floorHeights.Add(x.Key, floorHeight);
					}
					successfulSteps[SliceProcessingStep.FindFloorHeight] = true;
				}

				var lazFile = "";
				if (processingSteps[SliceProcessingStep.SliceLaz])
				{
					// The key goes to ProduceInitialSlice's floorName parameter and the display
					// name to its floorID. floorHeight is still the FloorCentres value unless a
					// height was found. scannerHeightAtFloor0 stays null unless
					// OffsetHeightByGroundFloor is set.
					if (!ProduceInitialSlice(x.Key, floorName, floorHeight, scannerHeightAtFloor0, floorCentreFinder.MinX,
						floorCentreFinder.MaxX, floorCentreFinder.YawAngleRadians, out lazFile, out message))
					{
						m_OnWarningOrError?.Invoke(message);
						return successfulSteps;
					}

					successfulSteps[SliceProcessingStep.SliceLaz] = true;
				}

				// With no raster requested, the floor is finished once its LAZ exists.
				if (!processingSteps[SliceProcessingStep.CreateTiff])
				{
					m_ProgressUpdate?.Invoke($"Processing of {floorName} complete.");
					return successfulSteps;
				}

				// CreateTiff is enabled only together with SliceLaz, so lazFile holds the slice
				// path here.
				if (!CreateTiff(x.Key, floorName, lazFile, out var tiffFile, out message))
				{
					m_OnWarningOrError?.Invoke(message);
					return successfulSteps;
				}

				successfulSteps[SliceProcessingStep.CreateTiff] = true;

				if (processingSteps[SliceProcessingStep.AddScaleBar])
				{
					// A scale bar failure is only reported; the unchanged GeoTIFF carries on to
					// the PNG step.
					if (!AddScaleBar(floorName, scaleBarFile, tiffFile, out message))
					{
						m_OnWarningOrError?.Invoke(message);
					}
					else
					{
						successfulSteps[SliceProcessingStep.AddScaleBar] = true;
					}
				}

				var pngFile = "";
				// pngFile stays empty when PNG is off or fails, and ScaleRasterMetadata then skips
				// it because File.Exists("") is false.
				if (processingSteps[SliceProcessingStep.CreatePng])
				{
					if (!TiffToPng(x.Key, floorName, ref tiffFile, out pngFile, out message))
					{
						m_OnWarningOrError?.Invoke(message);
					}
					else
					{
						successfulSteps[SliceProcessingStep.CreatePng] = true;
					}
				}

				// Runs after the PNG step, so the .pgw copied from the .tfw is scaled as well.
				if (processingSteps[SliceProcessingStep.ScaleRaster])
				{
					if (!ScaleRasterMetadata(floorName, tiffFile, pngFile, out message))
					{
						m_OnWarningOrError?.Invoke(message);
					}
					else
					{
						successfulSteps[SliceProcessingStep.ScaleRaster] = true;
					}
				}

				m_ProgressUpdate?.Invoke($"Processing of {floorName} complete.");

				return successfulSteps;
			}).ToList();
			
			var jsonFilePath = Path.Combine(m_OutputFolder, m_Options.OutputFilePrefix + "floors.json");

			// Height finding selects the JSON writer that records the measured floor heights.
			if (FloorHeightFindingRequested)
			{
				jsonCreated = JsonFloorFileHandler.WriteFloorBasedSlicesToFile(
					jsonFilePath, floorCentreFinder.FloorCentres, floorHeights, floorCentreFinder.YawAngleRadians,
					m_Options.SliceThickness, m_Options.SliceCentreOffset,
					m_OutputFiles, m_OutputFolder, out errorMessage);
			}
			else
			{
				jsonCreated = floorCentreFinder.WriteJsonFile(
					jsonFilePath, m_Options.SliceCentreOffset, m_Options.SliceThickness,
					m_OutputFiles, out errorMessage);
			}

			return DetermineExitCode(floorsFound, jsonCreated, processingSuccess);
		}

		/// <summary>
		/// Bits: 1 no floors, 2 no JSON, 4 a requested output failed, 8 unit scaling failed, 16
		/// scale bar failed. For example, floors and JSON succeed, PNG fails and a requested scale
		/// bar file is missing: 4 + 16 = 20. All steps successful gives 0.
		/// </summary>
		private int DetermineExitCode(bool foundFloors, bool createdJson, List<Dictionary<SliceProcessingStep, bool>> processingSuccess = null)
		{
			var plotFails = false;
			// Output failures are judged only when formats were requested; a null result list
			// means processing never started.
			if (!m_Options.OutputFileFormats.IsNullOrEmpty())
			{
				if (processingSuccess == null)
				{
					plotFails = true;
				}
				else
				{
					if (FloorHeightFindingRequested)
					{
						if (ProcessingNotDoneOrFailed(processingSuccess, SliceProcessingStep.FindFloorHeight))
						{
							m_OnWarningOrError?.Invoke("Failed finding floor height(s).");
							plotFails = true;
						}
					}

					if (m_Options.OutputFileFormats.Contains(OutputFormat.Laz) &&
						ProcessingNotDoneOrFailed(processingSuccess, SliceProcessingStep.SliceLaz))
					{
						m_OnWarningOrError?.Invoke("Failed creating LAZ file(s).");
						plotFails = true;
					}

					if (m_Options.OutputFileFormats.Contains(OutputFormat.Tiff) &&
						ProcessingNotDoneOrFailed(processingSuccess, SliceProcessingStep.CreateTiff))
					{
						m_OnWarningOrError?.Invoke("Failed creating Tiff file(s).");
						plotFails = true;
					}

					if (m_Options.OutputFileFormats.Contains(OutputFormat.Png) &&
						ProcessingNotDoneOrFailed(processingSuccess, SliceProcessingStep.CreatePng))
					{
						m_OnWarningOrError?.Invoke("Failed creating PNG file(s).");
						plotFails = true;
					}
				}
			}

			var scalebarFails = false;
			if (ScaleBarRequested)
			{
				if (processingSuccess == null)
				{
					scalebarFails = true;
				}
				else
				{
					// Checked even when the step was disabled for lack of GDAL or a scale bar
					// file, so that case also sets the bit.
					scalebarFails = ProcessingNotDoneOrFailed(processingSuccess, SliceProcessingStep.AddScaleBar);
				}
			}

			var multiplyRasterFails = false;
			if(RasterScalingRequested)
			{
				if (processingSuccess == null)
				{
					multiplyRasterFails = true;
				}
				else
				{
					multiplyRasterFails = ProcessingNotDoneOrFailed(processingSuccess, SliceProcessingStep.ScaleRaster);
				}
			}

			var exitCode = 0;
			var bitFlag = 1;

			if (!foundFloors)
			{
				exitCode += bitFlag;
			}

			bitFlag *= 2;

			if (!createdJson)
			{
				exitCode += bitFlag;
			}

			bitFlag *= 2;

			if (plotFails)
			{
				exitCode += bitFlag;
			}

			bitFlag *= 2;

			if (multiplyRasterFails)
			{
				exitCode += bitFlag;
			}

			bitFlag *= 2;

			if (scalebarFails)
			{
				exitCode += bitFlag;
			}

			return exitCode;
		}

		/// <summary>
		/// Gathers the step's value from every floor map that contains it. Returns true if any is
		/// false, or if no floor has the key. For example, three floors reporting true, false and
		/// true give true.
		/// </summary>
		private bool ProcessingNotDoneOrFailed(List<Dictionary<SliceProcessingStep, bool>> processingSuccess, SliceProcessingStep stepToFind)
		{
			var found = processingSuccess.Where(x => x.Keys.Contains(stepToFind)).Select(x => x[stepToFind]);
			// we don't care if it was not done as we didn't ask to do it (or we can't), but anything not done that was asked for is considered a fail
			// hence why the values are being inverted here
			if(!found.IsNullOrEmpty())
			{
				return found.Any(x => !x);
			}

			return true; // can't do what isn't asked - considered failed.
		}

		/// <summary>
		/// All steps start false, so an empty format list means only the JSON is produced.
		/// </summary>
		private Dictionary<SliceProcessingStep, bool> CheckProcessingResources()
		{
			var processingSteps = new Dictionary<SliceProcessingStep, bool>()
			{
				{ SliceProcessingStep.FindFloorHeight, false },
				{ SliceProcessingStep.SliceLaz, false },
				{ SliceProcessingStep.CreateTiff, false },
				{ SliceProcessingStep.AddScaleBar, false },
				{ SliceProcessingStep.CreatePng, false },
				{ SliceProcessingStep.ScaleRaster, false },
			};
				
			if (m_Options.OutputFileFormats.IsNullOrEmpty()) // nothing to produce
			{
				return processingSteps;
			}

			processingSteps[SliceProcessingStep.FindFloorHeight] = FloorHeightFindingRequested;
			// Always on once any format is requested, since rasters are made from the slice LAZ.
			processingSteps[SliceProcessingStep.SliceLaz] = true;
			processingSteps[SliceProcessingStep.CreateTiff] = TiffRequested;
			processingSteps[SliceProcessingStep.AddScaleBar] = ScaleBarRequested;
			processingSteps[SliceProcessingStep.CreatePng] = PngRequested;
			processingSteps[SliceProcessingStep.ScaleRaster] = RasterScalingRequested;
			
			// LAZ, Tiff and (therefore) Png need Pdal - but NOT for Json
			if (!PdalPipeline.CheckForResources())
			{
				// Height finding is left as computed because it does not use PDAL.
				m_ProgressUpdate?.Invoke("Can produce Json only as PDAL executable (required for LAZ and raster outputs) not found.");
				
				processingSteps[SliceProcessingStep.SliceLaz] = false;
				processingSteps[SliceProcessingStep.CreateTiff] = false;
				processingSteps[SliceProcessingStep.AddScaleBar] = false;
				processingSteps[SliceProcessingStep.CreatePng] = false;
				processingSteps[SliceProcessingStep.ScaleRaster] = false;
				
				return processingSteps;
			}

			// we want to add a scalebar to the produced raster - so need warp tool
			if (processingSteps[SliceProcessingStep.AddScaleBar] && !GdalProcesses.CheckForWarpResources())
			{
				// Only the scale bar step is dropped; the GeoTIFF is still made.
				m_ProgressUpdate?.Invoke("Cannot add scalebar as GDAL executable not found.");

				processingSteps[SliceProcessingStep.AddScaleBar] = false;
			}

			// need dem tool to produce the png from the scaled tiff
			if (processingSteps[SliceProcessingStep.CreatePng] && !GdalProcesses.CheckForDemResources()) 
			{
				m_ProgressUpdate?.Invoke("Cannot produce PNG files as GDAL executable not found.");
				processingSteps[SliceProcessingStep.CreatePng] = false;
			}

			return processingSteps;
		}

		/// <summary>
		/// Returns "" when the folder or file is missing, which makes the caller disable the step.
		/// A resolution of 0.01 looks for scalebar-0.01.tif.
		/// </summary>
		private string AttemptToGetScaleBar()
		{
			var scalebarDir = "";
			if (!ConnectFilesAndFolders.CheckForConnectSubFolder(s_ScalebarFolder, s_ScalebarFolder, ref scalebarDir))
			{
				return "";
			}

			var scalebarFilePath = Path.Combine(scalebarDir, $"scalebar-{m_Options.RasterResolutionMetres}.tif");
			if (FileUtilities.ValidateFileForReading(scalebarFilePath, "scalebar", out var message))
			{
				m_ProgressUpdate?.Invoke($"Scale bar file {scalebarFilePath} found.");
				return scalebarFilePath;
			}

			m_OnWarningOrError?.Invoke($"Scale bar file {scalebarFilePath} not found.");

			return "";
		}

		/// <summary>
		/// Writes a PDAL pipeline file, runs it, then deletes the pipeline file and registers the
		/// LAZ, both only on success. The LAZ is named prefix plus key, while the pipeline file
		/// carries no prefix.
		/// </summary>
		private bool ProduceInitialSlice(string floorName, string floorID, double scannerOrFloorHeight, double? heightToSubtract, double minX, double maxX,
			double yawAngle, out string lazOutputFile, out string errorMessage)
		{
			errorMessage = "";
			m_ProgressUpdate?.Invoke($"Slicing {floorID}...");

			var pipelineFile = Path.Combine(m_OutputFolder, floorName + "--slice-pipe.json");
			
			lazOutputFile = Path.Combine(m_OutputFolder, m_Options.OutputFilePrefix + floorName + ".laz");
			if (!SliceToLazJson.CreateJson(pipelineFile, m_PointCloudFileIn, minX, maxX, yawAngle, scannerOrFloorHeight, heightToSubtract,
				m_Options.SliceCentreOffset, m_Options.SliceThickness, m_Options.ReduceNoise, m_Options.MakeSquare, lazOutputFile, out errorMessage))
			{
				// Replaces any message from CreateJson with one naming the floor.
				errorMessage = $"Error creating Pdal configuration file for {floorID} slice LAZ.";
				return false;
			}

			var exitCode = 0;
			if (!PdalPipeline.RunPipeline(pipelineFile, out exitCode, out errorMessage))
			{
				// A generic message is built only when the tool gave none and returned a non-zero
				// code.
				if (string.IsNullOrEmpty(errorMessage) && exitCode != 0)
				{
					errorMessage = $"Pdal failed with code {exitCode} for {floorID} attempting to produce floor slice LAZ.";
				}
				return false;
			}
			RemoveIntermediaryFile(pipelineFile);

			AddOutputFile(floorName, lazOutputFile);
			return true;
		}

		/// <summary>
		/// Both file names come from the LAZ name: "site-A.laz" gives "site-A.tif" and
		/// "site-A--raster-pipe.json". A LAZ that was not requested is deleted once the raster
		/// exists.
		/// </summary>
		private bool CreateTiff(string floorName, string floorID, string sliceLazFile, out string outputTiffFile, out string errorMessage)
		{
			errorMessage = "";
			m_ProgressUpdate?.Invoke($"Rasterising {floorID}...");

			var pipelineFile = Path.Combine(m_OutputFolder, Path.GetFileNameWithoutExtension(sliceLazFile)+ "--raster-pipe.json");

			outputTiffFile = Path.Combine(m_OutputFolder, Path.GetFileNameWithoutExtension(sliceLazFile) + ".tif");
			LazToGtiffJson.CreateJson(pipelineFile, sliceLazFile, m_Options.RasterResolutionMetres, outputTiffFile, out errorMessage);

			var exitCode = 0;
			if (!PdalPipeline.RunPipeline(pipelineFile, out exitCode, out errorMessage))
			{
				if (string.IsNullOrEmpty(errorMessage) && exitCode != 0)
				{
					errorMessage = $"Pdal failed with code {exitCode} attempting to rasterise {floorID}.";
				}
				return false;
			}
			RemoveIntermediaryFile(pipelineFile);
			// Removes the .aux.xml sidecar next to the GeoTIFF; a missing file is not an error for
			// File.Delete.
			RemoveIntermediaryFile(outputTiffFile + ".aux.xml");
			
			// remove the LAZ file if it's not required for the outputs
			if (!m_Options.OutputFileFormats.Contains(OutputFormat.Laz))
			{
				RemoveIntermediaryFile(sliceLazFile);
				RemoveOutputFile(floorName, sliceLazFile);
			}
			
			AddOutputFile(floorName, outputTiffFile);
			// Registers the .tfw world file beside the GeoTIFF so the JSON lists both.
			AddOutputFile(floorName, GetWorldFilePath(outputTiffFile));
			
			return true;
		}

		private bool AddScaleBar(string floorID, string scaleBarFile, string tiffFile, out string errorMessage)
		{
			errorMessage = "";
			m_ProgressUpdate?.Invoke($"Adding scalebar to {floorID}...");

			// The merge writes to a new file, which then replaces the original. Later steps keep
			// using the same GeoTIFF path, and a failed merge leaves the original untouched.
			var newTiffFile = tiffFile.AppendToFileName("-scalebar");
			var exitCode = 0;
			if (!GdalProcesses.RunGdalWarp(GDALCommandLineArguments.CombineTiffs(
				new List<string>
				{
					tiffFile,
					scaleBarFile
				},
				newTiffFile), out exitCode, out errorMessage))
			{
				if (string.IsNullOrEmpty(errorMessage) && exitCode != 0)
				{
					errorMessage = $"Gdal failed with code {exitCode} attempting to add scale bar for {floorID}.";
				}
				return false;
			}
			
			File.Delete(tiffFile);
			File.Move(newTiffFile, tiffFile);

			return true;
		}

		private bool TiffToPng(string floorName, string floorID, ref string tiffFile, out string pngFile, out string errorMessage)
		{
			errorMessage = "";
			m_ProgressUpdate?.Invoke($"Creating png file for {floorID}...");

			// Colour table written beside the GeoTIFF and deleted after a successful conversion.
			var colourListFile = Path.ChangeExtension(tiffFile.AppendToFileName("--colour-scale"), ".txt");
			
			pngFile = Path.ChangeExtension(tiffFile, ".png");

			// Each table line is a value followed by red, green, blue and alpha. Defaults (white,
			// transparent) give "0 255 255 255 0" and "50 255 255 255 255". Black with
			// PngNotTransparent gives "0 255 255 255 255" and "50 0 0 0 255": an opaque white
			// background with black points.
			var colour = m_Options.PngColour == PngColour.Black ? 0 : 255;
			
			var transparency = colour;
			var transparent = 0;
			if (m_Options.PngNotTransparent)
			{
				transparency = m_Options.PngColour == PngColour.Black ? 255 : 0;
				transparent = 255;
			}
			
			try
			{
				using (StreamWriter writer = new StreamWriter(colourListFile))
				{
					writer.Write($"0   {transparency} {transparency} {transparency} {transparent}\n");
					writer.Write($"50   {colour} {colour} {colour} 255\n");
				}
				
				var exitCode = 0;
				if (!GdalProcesses.RunGdalDem(GDALCommandLineArguments.TiffToPng(tiffFile, colourListFile, pngFile), out exitCode, out errorMessage))
				{
					if (string.IsNullOrEmpty(errorMessage) && exitCode != 0)
					{
						errorMessage = $"Gdal failed with code {exitCode} attempting to convert {floorID} to PNG.";
					}

					pngFile = "";
					return false;
				}

				var worldFile = GetWorldFilePath(tiffFile);
				var pngWorldFile = GetWorldFilePath(pngFile);
				// The PNG takes a copy of the GeoTIFF's world file, overwriting any existing one,
				// so it stays georeferenced.
				File.Copy(worldFile, pngWorldFile, true);

				RemoveIntermediaryFile(colourListFile);
				RemoveIntermediaryFile(pngFile + ".aux.xml");
				
				// remove the files that are not wanted
				if (!m_Options.OutputFileFormats.Contains(OutputFormat.Tiff))
				{
					RemoveIntermediaryFile(tiffFile);
					RemoveOutputFile(floorName, tiffFile);
					RemoveIntermediaryFile(worldFile);
					RemoveOutputFile(floorName, worldFile);
				}
				
				AddOutputFile(floorName, pngFile);
				AddOutputFile(floorName, pngWorldFile);
				return true;
			}
			catch
			{
				// ignored - reporting captured at higher level
				pngFile = "";
				return false;
			}
		}

		/// <summary>
		/// Converts world-file values from metres into the requested unit. For example, a 0.01 m
		/// pixel becomes 0.0328084 in Feet. Metres falls to the default branch, but the step is
		/// enabled only for other units.
		/// </summary>
		private bool ScaleRasterMetadata(string floorID, string tiffFile, string pngFile, out string errorMessage)
		{
			errorMessage = "";
			m_ProgressUpdate?.Invoke($"Scaling raster for {floorID}...");

			var scaleFactor = 1.0;
			switch (m_Options.RasterScale)
			{
				case RasterScale.Millimetres:
					scaleFactor = 1000.0;
					break;
				case RasterScale.Inches:
					scaleFactor = 39.37008; // inches per metre
					break;
				case RasterScale.Feet:
					scaleFactor = 3.28084; // feet per metre
					break;
				case RasterScale.UsFeet:
					scaleFactor = 3.2808333333465; // us survey feet per metre
					break;
				default:
					errorMessage = "Unrecognised raster scale requested.";
					return false;
			}

			if (File.Exists(tiffFile) && !ScaleImageMetadata(GetWorldFilePath(tiffFile), scaleFactor))
			{
				errorMessage = "Error trying to scale tiff file.";
				return false;
			}
			
			if (File.Exists(pngFile) && !ScaleImageMetadata(GetWorldFilePath(pngFile), scaleFactor))
			{
				errorMessage = "Error trying to scale png file.";
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Multiplies every non-empty line, which scales pixel sizes and origin coordinates alike.
		/// For example, "0.01" with 1000 becomes "10". All lines are parsed before writing, so an
		/// unparsable line returns false and leaves the file unchanged.
		/// </summary>
		private bool ScaleImageMetadata(string imageMetadataFile, double scaleFactor)
		{
			List<string> outputLines;
			try
			{
				outputLines = new List<string>();
				File.ReadAllLines(imageMetadataFile).ToList().ForEach(x =>
				{
					// if the line is empty, just write out the line and do not scale it, otherwise scale
					if (x.Length == 0)
					{
						outputLines.Add(x);
						return;
					}
					outputLines.Add(((double.Parse(x, CultureInfo.InvariantCulture))*scaleFactor).ToString(CultureInfo.InvariantCulture));
				});
				using (StreamWriter imageWriter = new StreamWriter(imageMetadataFile))
				{
					outputLines.ForEach(x => imageWriter.WriteLine(x));
				}
				return true;
			}
			catch
			{
				// reporting captured at higher level
				return false;
			}
		}

		/// <summary>
		/// A delete failure is reported only as progress and never fails the step.
		/// </summary>
		private void RemoveIntermediaryFile(string filePath)
		{
			try
			{
				File.Delete(filePath);
			}
			catch
			{
				m_ProgressUpdate?.Invoke($"Failed to delete file {Path.GetFileName(filePath)}");
			}
		}
		
		private string RelativeOutputFilePath(string outputFile)
		{
			// trim full path to file name
			var baseUri = new Uri(m_OutputFolder + "\\");
			var outputUri = new Uri(outputFile);
			var output = baseUri.MakeRelativeUri(outputUri).OriginalString;
			return output.Replace('/', '\\');
		}

		private void AddOutputFile(string floorName, string outputFile)
		{
			// floorName must be a FloorCentres key, which is why callers pass the key and not the
			// display name.
			m_OutputFiles[floorName].Add(RelativeOutputFilePath(outputFile));
		}
		
		private void RemoveOutputFile(string floorName, string outputFile)
		{
			var uri = RelativeOutputFilePath(outputFile);
			if (m_OutputFiles[floorName].Contains(uri))
			{
				m_OutputFiles[floorName].Remove(uri);
			}
		}
		
		/// <summary>
		/// Maps ".tif" to ".tfw" and ".png" to ".pgw". The comparison is case-sensitive, so ".TIF"
		/// or any other extension returns the path unchanged.
		/// </summary>
		private string GetWorldFilePath(string rasterFile)
		{
			var extension = Path.GetExtension(rasterFile);
			if (extension == ".tif")
			{
				return Path.ChangeExtension(rasterFile, ".tfw");
			}
			if (extension == ".png")
			{
				return Path.ChangeExtension(rasterFile, ".pgw");
			}
			return rasterFile;
		}
	}
}
