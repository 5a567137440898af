/*
 * Extracts point clouds for stationary periods of the scanner from an input cloud, where each
 * period is tied to a user event time in a diagnostics file. Trajectory analysis turns those event
 * times into StaticEventProperties. When colourisation inputs are valid, each event also gets a
 * chosen image, and its period is widened to include that image's time. The input cloud is then
 * split by the periods, and one of four ProcessStatic variants, picked by the flash and colour
 * settings, produces each static scan for LAZ and structured E57 output. Summary files (a
 * gs-static list, an E57 manifest and a remaining-points cloud) are written last from what the
 * earlier steps collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.E57.CSWrapper;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Spatial.Transformations;
using GarviTor.Tools.Flash.Common.IO;
using GarviTor.Tools.Flash.Common.StaticProcessors;
using GarviTor.Connect.Viewer;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;

using GarviTor.General;
using GarviTor.General.Extensions;
using GarviTor.General.JsonUtilities;
using GarviTor.General.Logging;
using GarviTor.Utilities.FileHandling;

using laszip.net;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Tools.Flash.Common
{
	/// <summary>
	/// Holds one user event with its stationary period and its position on the trajectory.
	/// StaticTimePeriod and SelectedStaticImage stay settable because colourisation fills in the
	/// image and may then widen the period. SelectedStaticImage stays null when no usable image was
	/// found.
	/// </summary>
	public class StaticEventProperties
	{
		public double UserEventTime { get; private set; }
		public StaticPeriod StaticTimePeriod { get; set; }
		public GeoXYZDataPoint StaticPoint { get; private set; }
		public ImagePose SelectedStaticImage { get; set; }

		public StaticEventProperties(double userEventTime, StaticPeriod staticPeriod, GeoXYZDataPoint staticPoint)
		{
			UserEventTime = userEventTime;
			StaticTimePeriod = staticPeriod;
			StaticPoint = staticPoint;
		}
	}

	public class FlashMultipleStaticExtraction : FlashProcessor
	{
		private const string s_RemainingPointsScanPostfix = @"Remaining";
		/// <summary>
		/// Passed to the trajectory analysis as the smoothing count when stationary periods are
		/// searched for.
		/// </summary>
		private const uint s_VelocitySmoothingCount = 200;

		private readonly StaticExtractionSettings m_StaticExtractionSettings;
		private readonly ColouriserProcessorSettings m_ColouriserProcessorSettings;

		public FlashMultipleStaticExtraction(
			FlashProcessorSettings flashProcessorSettings,
			StaticExtractionSettings staticExtractionSettings,
			ColouriserProcessorSettings colouriserProcessorSettings,
			Logger logger) : base(flashProcessorSettings, logger)
		{
			m_StaticExtractionSettings = staticExtractionSettings;
			m_ColouriserProcessorSettings = colouriserProcessorSettings;
		}

		/// <summary>
		/// Steps run in a fixed order: find events, choose images, adjust periods, split the cloud,
		/// then write scans and summary files. Images must be set before periods are adjusted,
		/// because the adjustment reads the selected image.
		/// </summary>
		protected override bool Process(out string errorMessage)
		{
			var hasStaticEvents = GetStaticsScanInfo(out var staticEvents, out errorMessage);
			// The lookup failure was already logged, and having no static events is not treated as
			// a failure here, so the message is cleared rather than returned.
			errorMessage = string.Empty;
			// With no static events the run ends successfully, unless a structured E57 with an
			// additional point cloud is requested; in that case it goes on so the mobile scan
			// alone is still written.
			if (!hasStaticEvents)
				if (!m_FlashProcessorSettings.WriteStructuredE57 ||
				    string.IsNullOrEmpty(m_FlashProcessorSettings.E57AdditionalPointCloudFileIn))
				{
					return true;
				}

			var performColourise = CheckColourisation(out var imagePoseFileContents);

			List<StaticScanInfo> staticScans = null;
			var e57ScanInfoList = new List<E57ManifestScanInfo>();
			List<int> remainingIndices = null;
			StaticProcessors.ProcessStatic processStatic = null;

			if (hasStaticEvents)
			{
				staticScans = new List<StaticScanInfo>();

				if (performColourise)
				{
					SetStaticImages(imagePoseFileContents, staticEvents);
					AdjustStaticPeriods(staticEvents);
				}

				m_Logger.Info(@"Extracting static clouds...");
				if (!ExtractStatics(
					staticEvents.Select(x => x.StaticTimePeriod).ToList(),
					out var reader, out var staticScanIndices, out remainingIndices, out var header, out errorMessage))
				{
					return false;
				}

				// The four processor variants cover the flash and colour combinations, and all of
				// them receive the same reader and index lists from ExtractStatics.
				if (m_FlashProcessorSettings.PerformFlash)
				{
					if (performColourise)
					{
						processStatic = new ProcessStaticFlashWithColour(
							m_FlashProcessorSettings, m_ColouriserProcessorSettings, reader, imagePoseFileContents, staticScanIndices, staticEvents, m_Logger);
					}
					else
					{
						processStatic = new ProcessStaticFlashWithoutColour(
							m_FlashProcessorSettings, reader, staticScanIndices, staticEvents, m_Logger);
					}
				}
				else if (performColourise)
				{
					processStatic = new ProcessStaticWithColour(
						m_FlashProcessorSettings, m_ColouriserProcessorSettings, reader, imagePoseFileContents, staticScanIndices, staticEvents, m_Logger);
				}
				else
				{
					processStatic = new ProcessStaticWithoutColour(
						m_FlashProcessorSettings, reader, staticScanIndices, staticEvents, m_Logger);
				}
			}

			// In single-file E57 mode every scan goes through one shared writer inside the
			// callback: the mobile scan first, then the statics in event order. Otherwise the
			// mobile scan is written without a shared writer and the statics are processed with no
			// E57Writer assigned. staticScans is assigned inside the callback, so it keeps its
			// earlier value if the callback returns before ProcessStatics.
			if (m_FlashProcessorSettings.WriteStructuredE57 && !m_FlashProcessorSettings.SplitE57File)
			{
				if (!E57Writer.WriteE57Structure(m_Logger,
					(E57FileBuilderWrapper e57Writer, out string errorMsg) =>
					{
						if (!TryWriteMobileScan(imagePoseFileContents, out var mobileScanE57ScanInfo, out errorMsg, e57Writer))
						{
							return false;
						}

						if (mobileScanE57ScanInfo != null)
						{
							e57ScanInfoList.Add(mobileScanE57ScanInfo);
						}

						if (processStatic == null)
						{
							return true;
						}

						processStatic.E57Writer = e57Writer;
						if (!ProcessStatics(processStatic, imagePoseFileContents, ref e57ScanInfoList, out staticScans, out errorMsg))
						{
							return false;
						}

						processStatic.E57Writer = null;	// release it in case anything else eventually uses this instance for other, non-writing purposes
						return true;
					}, m_FlashProcessorSettings.PointCloudFileOutPath, out errorMessage, m_FlashProcessorSettings.SensorVendor, m_FlashProcessorSettings.SensorModel, m_FlashProcessorSettings.SensorSerialNumber))
				{
					return false;
				}
			}
			else
			{
				if (!TryWriteMobileScan(imagePoseFileContents, out var mobileScanE57ScanInfo, out errorMessage))
				{
					return false;
				}
				if (mobileScanE57ScanInfo != null)
				{
					e57ScanInfoList.Add(mobileScanE57ScanInfo);
				}
				if (processStatic != null && !ProcessStatics(processStatic, imagePoseFileContents, ref e57ScanInfoList, out staticScans, out errorMessage))
				{
					return false;
				}
			}

			// Runs in both modes. A null staticScans or remainingIndices, as happens with no
			// static events, just skips the matching output.
			return WritePostProcessingFiles(staticScans, remainingIndices, e57ScanInfoList, out errorMessage);
		}

		/// <summary>
		/// Pulls statics one at a time until ProcessNextStatic returns false; a false with an empty
		/// message means all statics are done, and a non-empty one is a failure. A null staticInfo
		/// is skipped without writing. For each kept static, LAZ is written before E57, and the E57
		/// scan info is appended to the caller's list after any mobile scan entry.
		/// </summary>
		private bool ProcessStatics(StaticProcessors.ProcessStatic processStatic, ImagePoseFileContents imagePoseFileContents, ref List<E57ManifestScanInfo> e57ScanInfoList, out List<StaticScanInfo> staticScans, out string errorMessage)
		{
			staticScans = new List<StaticScanInfo>();
			m_Logger.SkipLine();
			while (processStatic.ProcessNextStatic(out var pointData, out var dataIndices, out var staticInfo, out errorMessage))
			{
				m_Logger.SkipLine();
				if (staticInfo != null)
				{
					staticScans.Add(staticInfo);
					if (m_FlashProcessorSettings.WriteLaz)
					{
						if (!processStatic.WriteLas(staticInfo, pointData, dataIndices, out errorMessage))
						{
							return false;
						}
					}

					if (m_FlashProcessorSettings.WriteStructuredE57)
					{
						if (!processStatic.WriteE57(staticInfo, pointData, dataIndices, out var e57ScanInfo, out errorMessage))
						{
							return false;
						}

						e57ScanInfoList.Add(e57ScanInfo);
					}

					m_Logger.SkipLine();
				}
			}

			if (!string.IsNullOrEmpty(errorMessage))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes the mobile scan only when structured E57 output and an additional point cloud
		/// path are both set; otherwise it succeeds with scanInfo null. A null e57Writer selects
		/// the overload without a shared writer, and a non-null one adds the scan to the shared
		/// structure.
		/// </summary>
		private bool TryWriteMobileScan(ImagePoseFileContents imagePoseFileContents, out E57ManifestScanInfo scanInfo, out string errorMessage, E57FileBuilderWrapper e57Writer = null)
		{
			scanInfo = null;
			if (m_FlashProcessorSettings.WriteStructuredE57 && !string.IsNullOrEmpty(m_FlashProcessorSettings.E57AdditionalPointCloudFileIn))
			{
				m_Logger.SkipLine();
				if (e57Writer == null ? !FlashE57Writes.WriteE57MobileScan(m_FlashProcessorSettings, m_ColouriserProcessorSettings, imagePoseFileContents, m_Logger, out scanInfo, out errorMessage) : !FlashE57Writes.WriteE57MobileScan(e57Writer, m_FlashProcessorSettings, m_ColouriserProcessorSettings, imagePoseFileContents, m_Logger, out scanInfo, out errorMessage))
				{
					return false;
				}
			}

			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// Returns false both on error, which is logged here, and when there are no user events, so
		/// the result alone does not tell the two apart. Trace output looks like "Scan 01: 12.345,
		/// 6.789, 0.100", with two-digit numbering and three decimals.
		/// </summary>
		private bool GetStaticsScanInfo(out List<StaticEventProperties> staticEvents, out string errorMessage)
		{
			if (!GetStaticScanPeriods(out staticEvents, out bool noUserEvents, out errorMessage))
			{
				m_Logger.Error(errorMessage);
				return false;
			}

			if (noUserEvents)
			{
				return false;
			}

			m_Logger.Info($@"Found {staticEvents.Count} static scans");
			m_Logger.Trace(@"Static points for each scan in X, Y, Z format...");
			for (var i = 0; i < staticEvents.Count; i++)
			{
				m_Logger.Trace($@"Scan {(i + 1):00}: {staticEvents[i].StaticPoint.X:F3}, {staticEvents[i].StaticPoint.Y:F3}, {staticEvents[i].StaticPoint.Z:F3}");
			}

			return true;
		}

		/// <summary>
		/// The trajectory file must be read before its spline is built, and the spline is needed to
		/// place each event on the trajectory. No user events counts as success with staticEvents
		/// null, while an empty event list after derivation is a failure.
		/// </summary>
		private bool GetStaticScanPeriods(out List<StaticEventProperties> staticEvents, out bool noUserEvents, out string errorMessage)
		{
			staticEvents = null;
			noUserEvents = false;

			if (!CreateTrajectoryFile(out var trajectoryFile, out errorMessage))
			{
				return false;
			}

			if (!trajectoryFile.Read(out errorMessage))
			{
				return false;
			}

			CubicHermiteSpline<GeoXYZDataPoint> trajectoryCubicHermiteSpline = default;
			if (!trajectoryFile.CreateTrajectorySpline(out trajectoryCubicHermiteSpline, out errorMessage))
			{
				return false;
			}

			if (!DeriveStaticsFromUserEvents(trajectoryCubicHermiteSpline, out staticEvents, out noUserEvents, out errorMessage))
			{
				return false;
			}

			if (noUserEvents)
			{
				return true;
			}

			if (staticEvents.Count == 0)
			{
				errorMessage = @"Could not find any stationary periods in this dataset.";
				return false;
			}

			return true;
		}

		/// <summary>
		/// The format is chosen by content checks, with GSTraj tried first and Revo second; the
		/// first check that passes decides the reader type. If neither passes, the method returns
		/// false with a generic message.
		/// </summary>
		private bool CreateTrajectoryFile(out TrajectoryDataFile trajectoryFile, out string errorMessage)
		{
			var trajectoryFilePath = m_StaticExtractionSettings.TrajectoryFileIn;
			trajectoryFile = new TrajectoryDataFile(trajectoryFilePath);
			if (GSTrajTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out errorMessage))
			{
				trajectoryFile = new GSTrajFile(trajectoryFilePath);
			}
			else if (RevoTrajectoryPoint.IsAValidTrajectoryFile(trajectoryFilePath, out errorMessage))
			{
				trajectoryFile = new RevoTrajFile(trajectoryFilePath);
			}
			else
			{
				errorMessage = @"Invalid trajectory file";
				return false;
			}

			return true;
		}

		/// <summary>
		/// When validation or reading of the vision file fails, colourisation falls back to off
		/// with a warning, so the run continues without colour. imagePoseFileContents is null
		/// whenever false is returned.
		/// </summary>
		private bool CheckColourisation(out ImagePoseFileContents imagePoseFileContents)
		{
			if (m_ColouriserProcessorSettings.PerformColourise)
			{
				if (!ValidateColouriserInputs(out var reason))
				{
					m_Logger.Warning("Colourisation is turned on but will not be performed due to invalid parameters: " + reason);
				}
				else if (!GetColouriserInputs(out imagePoseFileContents, out reason))
				{
					m_Logger.Warning("Colourisation is turned on but will not be performed due to invalid parameters: " + reason);
				}
				else
				{
					return true;
				}
			}

			imagePoseFileContents = null;
			return false;
		}

		private bool ValidateColouriserInputs(out string errorMessage)
		{
			if (!FileUtilities.ValidateFileForReading(m_ColouriserProcessorSettings.VisionFileInPath, "gs-Vision", out errorMessage))
			{
				return false;
			}

			// The "custom" check ignores case, so "Custom" also needs a calibration file.
			if (!string.IsNullOrEmpty(m_ColouriserProcessorSettings.MaskName) && m_ColouriserProcessorSettings.MaskName.ToLower() == "custom" && string.IsNullOrWhiteSpace(m_ColouriserProcessorSettings.CameraCalibrationFilePath))
			{
				errorMessage = "A custom mask name has been defined but no camera calibration file has been set";
				return false;
			}

			if (!string.IsNullOrWhiteSpace(m_ColouriserProcessorSettings.CameraCalibrationFilePath))
			{
				if (!FileUtilities.ValidateFileForReading(m_ColouriserProcessorSettings.CameraCalibrationFilePath, "camera calibration", out errorMessage))
				{
					return false;
				}
			}

			// This changes the shared settings object, so SetStaticImages later sees hi-res turned
			// off and goes straight to standard-resolution images.
			if (!m_FlashProcessorSettings.PerformFlash && m_ColouriserProcessorSettings.ColouriserWithHiRes)
			{
				m_Logger.Warning("Parameter \"Use high resolution images for colourisation\" is not applicable when not using flash. Mobile images will be used");
				m_ColouriserProcessorSettings.ColouriserWithHiRes = false;
			}

			errorMessage = string.Empty;
			return true;
		}

		private bool GetColouriserInputs(out ImagePoseFileContents imagePoseFileContents, out string errorMessage)
		{
			if (!ReadVisionFile(out imagePoseFileContents, out errorMessage))
			{
				return false;
			}

			return true;
		}

		private bool ReadVisionFile(out ImagePoseFileContents imagePoseFileContents, out string errorMessage)
		{
			imagePoseFileContents = JsonFileIO<ImagePoseFileContents>.ReadFromFile(m_ColouriserProcessorSettings.VisionFileInPath, @"Vision File", out errorMessage);
			if (!string.IsNullOrEmpty(errorMessage))
			{
				return false;
			}
		
			// The image folder is resolved relative to the vision file's folder; for example, a
			// vision file in /data/run with base path "images" gives /data/run/images. Following
			// Path.Combine, an absolute base path replaces the folder.
			var imageFolderPath = Path.Combine(Path.GetDirectoryName(m_ColouriserProcessorSettings.VisionFileInPath), imagePoseFileContents.MetaData.FileInfo.ImageBasePath);
			if (!Directory.Exists(imageFolderPath))
			{
				errorMessage = @"Image file directory could not be found: " + imageFolderPath;
				return false;
			}
		
			return true;
		}

		private bool DeriveStaticsFromUserEvents(CubicHermiteSpline<GeoXYZDataPoint> trajectoryCubicHermiteSpline, out List<StaticEventProperties> staticEvents, out bool noUserEvents, out string errorMessage)
		{
			IList<StaticPeriod> staticTimePeriods = null;
			IList<GeoXYZDataPoint> staticPoints = null;
			staticEvents = null;
			noUserEvents = false;

			var diagnosticsFile = new DiagnosticsFile(m_StaticExtractionSettings.DiagnosticsFileIn);
			if (!diagnosticsFile.Read(out errorMessage))
			{
				return false;
			}

			List<double> userEventTimes = null;
			if (!diagnosticsFile.GetUserEventTimestamps(out userEventTimes, out errorMessage))
			{
				return false;
			}

			// An empty event list is a normal outcome rather than an error: it sets noUserEvents
			// and returns success with staticEvents null.
			if (userEventTimes.Count == 0)
			{
				m_Logger.Warning(@"No static user events are present in the diagnostics file - Flash will not be performed.");
				noUserEvents = true;
				return true;
			}

			// Distinct keeps the first occurrence of each timestamp in order, so repeated events
			// do not produce duplicate statics.
			userEventTimes = userEventTimes.Distinct().ToList();
			var totalCount = userEventTimes.Count;
			if (totalCount == 0)
			{
				errorMessage = @"No static user events present during the scan";
				return false;
			}

			List<ControlPoint> userEventTrajectoryControlPoints = null;
			RevoTrajectoryPoint[] trajectoryPoints = null;
			double[] trajectoryValues = null;
			// The user event times are passed in and the kept ones handed back. The call may drop
			// events that have no usable static period, and later pairing relies on the trimmed
			// list.
			if (!TrajectoryMaths.FindStaticAndEventPeriods(
				m_StaticExtractionSettings.TrajectoryFileIn, 
				s_VelocitySmoothingCount, 
				m_StaticExtractionSettings.VelocityThreshold, 
				m_StaticExtractionSettings.MinimumStaticDurationS, 
				m_StaticExtractionSettings.IncludeAtStart, 
				m_StaticExtractionSettings.IncludeAtEnd, 
				userEventTimes, 
				0,
				0,
				m_StaticExtractionSettings.RequireStationaryScanner,
				out trajectoryPoints,
				out trajectoryValues,
				out staticTimePeriods,
				out userEventTimes,
				out errorMessage))
			{
				return false;
			}
	
			if (staticTimePeriods == null || staticTimePeriods.Count == 0)
			{
				errorMessage = @"No static time periods of sufficient duration could be derived using the user events";
				return false;
			}

			// This call may trim userEventTimes again by ref, so the kept count is read only after
			// it.
			if (!TrajectoryMaths.GetUserEventControlPointsOnTrajectory(trajectoryCubicHermiteSpline, ref userEventTimes, out userEventTrajectoryControlPoints, out errorMessage, null))
			{
				return false;
			}
	
			var newCount = userEventTimes.Count;
			m_Logger.Info($@"{newCount} out of {totalCount} user events were kept..");
	
			staticPoints = userEventTrajectoryControlPoints.Select(x=> x.Position).ToList();
			staticEvents = new List<StaticEventProperties>(newCount);
			// Events, periods and points are paired by index, which relies on the three lists
			// staying aligned after both trims. For example, 5 distinct events of which 3 are kept
			// logs "3 out of 5" and builds three StaticEventProperties.
			for (var i = 0; i < newCount; i++)
			{
				staticEvents.Add(new StaticEventProperties(userEventTimes[i], staticTimePeriods[i], staticPoints[i]));
			}
		
			return true;
		}
	
		/// <summary>
		/// Picks one image per static event inside a time window and stores it, after calibration,
		/// in SelectedStaticImage. The window starts at the user event minus
		/// WindowExtentBeforeUserEvent and ends at the later of the event plus
		/// WindowExtentAfterUserEvent and the period end. It is kept 0.1 clear of the previous
		/// window and of the next event. Example: events at 100 and 130, before 5, after 10, first
		/// period ending at 120 gives window 1 from 95 to 120, and window 2 starts at max(125,
		/// 120.1) = 125.
		/// </summary>
		private void SetStaticImages(ImagePoseFileContents imagePoseFileContents, List<StaticEventProperties> staticEvents)
		{
			var lastEndTime = double.MinValue;
			for (var eventIndex = 0; eventIndex < staticEvents.Count; eventIndex++)
			{
				var currentStaticEvent = staticEvents[eventIndex];
	
				var startWindowTime = Math.Max(currentStaticEvent.UserEventTime - m_StaticExtractionSettings.WindowExtentBeforeUserEvent, lastEndTime + 0.1);
				var windowEndTime = Math.Max(currentStaticEvent.UserEventTime + m_StaticExtractionSettings.WindowExtentAfterUserEvent, currentStaticEvent.StaticTimePeriod.EndTime);
	
				var nextEventIndex = eventIndex + 1;
				if (nextEventIndex < staticEvents.Count)
				{
					windowEndTime = Math.Min(windowEndTime, staticEvents[nextEventIndex].UserEventTime - 0.1);
				}
	
				// This is recorded before any skip below, so later windows stay clear of this one
				// even when this event gets no image.
				lastEndTime = windowEndTime;
	
				ImagePose imageInfo = null;
				if (m_ColouriserProcessorSettings.ColouriserWithHiRes)
				{
					FlashProcessorUtilities.GetFirstImagePose(imagePoseFileContents, ImageType.Hi, startWindowTime, windowEndTime, out imageInfo);
				}
	
				// When no hi-res image was taken, the fallback is the central low-res image
				// between the user event and the period end, capped before the next event. After
				// that comes the first image in the window via the overload without an image type;
				// failing both, the event is left without an image.
				if (imageInfo == null)
				{
					var endStaticTime = currentStaticEvent.StaticTimePeriod.EndTime;
					if (nextEventIndex < staticEvents.Count)
					{
						endStaticTime = Math.Min(endStaticTime, staticEvents[nextEventIndex].UserEventTime - 0.1);
					}
	
					if (!FlashProcessorUtilities.GetCentralLowResImagePose(imagePoseFileContents, currentStaticEvent.UserEventTime, endStaticTime, out imageInfo))
					{
						if (!FlashProcessorUtilities.GetFirstImagePose(imagePoseFileContents, startWindowTime, windowEndTime, out imageInfo))
						{
							m_Logger?.Warning($@"Could not find any suitable images during a stationary period - colourisation will not be performed for a static event");
							continue;
						}
					}
	
					// Reached only when a hi-res image was wanted but not found, and the warning
					// is shown only for SplashColour scanners.
					if (m_ColouriserProcessorSettings.ColouriserWithHiRes)
					{
						if (imagePoseFileContents.MetaData.Source.ScannerType == PoseFileScannerType.SplashColour)
						{
							m_Logger?.Warning(@"Could not find any high resolution images during the stationary period - using a standard resolution image");
						}
					}
				}
	
				// A failed calibration read skips the event and leaves SelectedStaticImage null.
				// An identity matrix leaves the pose unchanged.
				if (!imagePoseFileContents.MetaData.GetCameraCalibrationMatrix(out Matrix<double> calibrationMatrix, out string reason1))
				{
					m_Logger?.Warning($@"Could not validate Camera Calibration Matrix - colourisation will not be performed for a static event: {reason1}");
					continue;
				}
	
				if (!calibrationMatrix.IsIdentity())
				{
					imageInfo = calibrationMatrix * imageInfo;
				}
	
				currentStaticEvent.SelectedStaticImage = imageInfo;
			}
		}
	
		private void AdjustStaticPeriods(List<StaticEventProperties> staticEvents)
		{
			for (var eventIndex = 0; eventIndex < staticEvents.Count; eventIndex++)
			{
				var currentStaticEvent = staticEvents[eventIndex];
				AdjustStaticPeriod(currentStaticEvent);
			}
		}
	
		/// <summary>
		/// Widens the period just enough to contain the image time, so the chosen image lies within
		/// the extracted static; for example, period 100–120 with an image at 123 becomes 100–123.
		/// An image inside the period, or no image at all, leaves the period unchanged.
		/// </summary>
		private void AdjustStaticPeriod(StaticEventProperties staticEvent)
		{
			var imageInfo = staticEvent.SelectedStaticImage;
			if (imageInfo != null)
			{
				if (imageInfo.Time > staticEvent.StaticTimePeriod.EndTime)
				{
					staticEvent.StaticTimePeriod = new StaticPeriod(staticEvent.StaticTimePeriod.StartTime, imageInfo.Time, -1, -1);
				}
				else if (imageInfo.Time < staticEvent.StaticTimePeriod.StartTime)
				{
					staticEvent.StaticTimePeriod = new StaticPeriod(imageInfo.Time, staticEvent.StaticTimePeriod.EndTime, -1, -1);
				}
			}
		}
	
		/// <summary>
		/// Reads the input cloud with the period bounds as (start, end) pairs and fills the reader,
		/// index lists for the static scans and a list of remaining points. The index lists refer
		/// into that reader, which the static processors then use.
		/// </summary>
		private bool ExtractStatics(List<StaticPeriod> staticPeriods, out LasPointReaderArrayTimeAndIntensity reader, out List<int>[] staticScansIndices, out List<int> remainingIndices, out laszip_header header, out string errorMessage)
		{
			var loadTimePeriod = new List<(double startTime, double endTime)>();
			for (var i = 0; i < staticPeriods.Count; i++)
			{
				loadTimePeriod.Add((staticPeriods[i].StartTime, staticPeriods[i].EndTime));
			}
	
			reader = new LasPointReaderArrayTimeAndIntensity();
			if (!FlashPointCloudReadWrite.ReadPointCloudSplits(m_FlashProcessorSettings.PointCloudFileInPath,  loadTimePeriod,  ref reader,  out header,  out staticScansIndices,  out remainingIndices,  out errorMessage, m_Logger.Info))
			{
				return false;
			}
		
			return true;
		}
	
		/// <summary>
		/// Each summary output is written only when it has content. The remaining-points cloud is
		/// written only without flash and with LAZ output; it copies the unextracted points from
		/// the input cloud to the output name with "_Remaining" appended.
		/// </summary>
		private bool WritePostProcessingFiles(List<StaticScanInfo> staticScans, List<int> remainingIndices, List<E57ManifestScanInfo> e57ScanInfoList, out string errorMessage)
		{
			if (staticScans != null && staticScans.Count > 0)
			{
				if (!WriteGsStaticFile(staticScans, out errorMessage))
				{
					return false;
				}
			}
	
			if (m_FlashProcessorSettings.WriteStructuredE57 && e57ScanInfoList != null && e57ScanInfoList.Count > 0)
			{
				if (!WriteE57Manifest(e57ScanInfoList, out errorMessage))
				{
					return false;
				}
			}
		
			if (!m_FlashProcessorSettings.PerformFlash && m_FlashProcessorSettings.WriteLaz)
			{
				if (remainingIndices != null && remainingIndices.Count > 0)
				{
					m_Logger.Info(@"Writing the Remaining point cloud....");
					if (!LASZFileReadWrite.ReadAndWriteSortedPointsToLASZFile(m_FlashProcessorSettings.PointCloudFileInPath, m_FlashProcessorSettings.PointCloudFileOutPath.AppendToFileName(@"_" + s_RemainingPointsScanPostfix), remainingIndices, out errorMessage, m_Logger.Info))
					{
						return false;
					}
				}
			}
	
			errorMessage = @"";
			return true;
		}
	
		private bool WriteGsStaticFile(List<StaticScanInfo> staticScans, out string errorMessage)
		{
			var folderPath = Path.GetDirectoryName(m_FlashProcessorSettings.PointCloudFileOutPath);
			// For example, an output path /out/site.laz gives /out/site-static-scans.gs-static.
			var fileName = Path.GetFileNameWithoutExtension(m_FlashProcessorSettings.PointCloudFileOutPath) + @"-static-scans.gs-static";
			var staticInfoFile = new StaticScanInfoFile(Path.Combine(folderPath, fileName)) { FileContents = staticScans };
			return staticInfoFile.Write(out errorMessage);
		}
	
		private bool WriteE57Manifest(List<E57ManifestScanInfo> e57ScanInfoList, out string errorMessage)
		{
			var folderPath = Path.GetDirectoryName(m_FlashProcessorSettings.PointCloudFileOutPath);
			// For example, an output path /out/site.laz gives /out/site.e57-manifest alongside the
			// point cloud output.
			var fileName = Path.GetFileNameWithoutExtension(m_FlashProcessorSettings.PointCloudFileOutPath) + @".e57-manifest";
			var e57ScanInfoFile = new E57ManifestFile(Path.Combine(folderPath, fileName)) { FileContents = e57ScanInfoList };
			return e57ScanInfoFile.Write(out errorMessage);
		}
	}
}
