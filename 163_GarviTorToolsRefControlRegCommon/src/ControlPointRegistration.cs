/*
 * Registers one set of 3D points to another. Subclasses supply the reference and comparison
 * control points, and this class matches them, derives a transformation matrix and applies it to
 * the point cloud, trajectory and optional output files. Register runs the steps in a fixed order
 * and stops with false and a message at the first failure. Later steps rely on state set earlier:
 * MatchPoints copies the lists filled by the abstract getters, and the file transforms use
 * m_TransformationMatrix, which AlignControlPoints sets. A helper for subclasses takes points from
 * diagnostics waypoint events when there are any, and otherwise from stationary periods found in
 * the trajectory.
 */
using GarviTor.DataFiles;
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.DotGarviTorUtilities;
using GarviTor.Hardware.Mounts;
using GarviTor.Registration.ICP;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PointMatching;
using GarviTor.Types;
using GarviTor.Utilities.FileHandling;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace GarviTor.Tools.RefControlReg.Common
{
	public abstract class ControlPointRegistration
	{
		private readonly string m_PointCloudFileToRegister, m_ProcessingDataFile;
		private readonly double? m_MatchThreshold;
		private readonly Action<string> m_ProgressUpdater;
		/// <summary>
		/// Protected so that subclasses can pass the input paths to the shared helpers;
		/// m_TransformedTrajectoryOutFile is either given or derived in the constructor.
		/// </summary>
		protected readonly string m_ZebTrajectoryFile, m_DotGarvitorFile, m_RegisteredPointCloudFile, m_TransformedTrajectoryOutFile, m_ControlPointOutFile;
		protected string m_DiagnosticsFile;
		/// <summary>
		/// Filled by the subclass overrides of GetReferenceControlPoints and
		/// GetComparisonControlPoints; MatchPoints copies them, so both must be set before it runs.
		/// </summary>
		protected IList<GeoXYZDataPoint> m_ReferenceControlPoints, m_ComparisonControlPoints;
		protected ReferencePointType m_ReferencePointType = ReferencePointType.PositionOnly;
		protected double m_CoarseRotationAngleRadians;
		protected GeoXYZDataPoint m_CoarseTranslation;
		protected RevoTrajectoryPoint[] m_TransformedTrajectoryPoints;
		protected Matrix<double> m_TransformationMatrix;
		/// <summary>
		/// Both the control point file reader and the trajectory or diagnostics helper reject fewer
		/// than three points.
		/// </summary>
		private const int s_MinimumControlPoints = 3;
		/// <summary>
		/// Set by the most recent GetCPsFromDiagnosticsOrTrajectory call, which resets it first;
		/// MessageIfDiagnosticsSuppliedButNoEventsFound reads it.
		/// </summary>
		private bool m_DiagnosticsSuppliedButNoEventsFound;
		private const string s_DefaultTransformedTrajectoryFileName = "Transformed_Trajectory";

		public List<GeoXYZDataPoint> AllReferenceStatics { get; private set; }
		public List<GeoXYZDataPoint> AllComparisonStatics { get; private set; }
		public List<GeoXYZDataPoint> MatchedReferenceStatics { get; private set; }
		public List<GeoXYZDataPoint> MatchedComparisonStatics { get; private set; }
		public List<int> MatchedReferenceIndices { get; private set; }
		public List<int> MatchedComparisonIndices { get; private set; }
		public List<GeoXYZDataPoint> AlignedComparisonCPs { get; private set; }
		public string MessageIfDiagnosticsSuppliedButNoEventsFound { get { return m_DiagnosticsSuppliedButNoEventsFound ? "No events found in the diagnostics file - trajectory stationary points used." : ""; } }
		
		public ControlPointRegistration(string zebTrajectoryFile, string diagnosticsFilePath, string dotGarvitorFile, string pointCloudFile, string outputFilePath, Action<string> progressUpdater, string trajectoryOutFilePath = "", string processingDataFile = "", double? matchThreshold = null, string controlPointOutFile = "")
		{
			m_ZebTrajectoryFile = zebTrajectoryFile;
			m_DiagnosticsFile = diagnosticsFilePath;
			m_DotGarvitorFile = dotGarvitorFile;
			m_PointCloudFileToRegister = pointCloudFile;
			m_RegisteredPointCloudFile = outputFilePath;
			m_ProgressUpdater = progressUpdater;
			m_MatchThreshold = matchThreshold;
			// With no trajectory output path given, the output goes beside the registered cloud,
			// or else beside the input cloud, and keeps the trajectory's extension. For example,
			// output "C:\out\reg.laz" and trajectory "run.txt" give
			// "C:\out\Transformed_Trajectory.txt". With neither path set the field stays null, and
			// Register then writes no trajectory.
			if (string.IsNullOrEmpty(trajectoryOutFilePath))
			{
				if(!string.IsNullOrEmpty(outputFilePath)) m_TransformedTrajectoryOutFile = Path.Combine(Path.GetDirectoryName(outputFilePath), s_DefaultTransformedTrajectoryFileName + Path.GetExtension(zebTrajectoryFile));
				else if(!string.IsNullOrEmpty(pointCloudFile)) m_TransformedTrajectoryOutFile = Path.Combine(Path.GetDirectoryName(pointCloudFile), s_DefaultTransformedTrajectoryFileName + Path.GetExtension(zebTrajectoryFile));
			}
			else
			{
				m_TransformedTrajectoryOutFile = trajectoryOutFilePath;
			}
			m_ControlPointOutFile = controlPointOutFile;
			m_ProcessingDataFile = processingDataFile;
		}

		/// <summary>
		/// Runs these steps in order: checks the files, gets reference and comparison points,
		/// matches them, aligns them to get the transformation, transforms the cloud and
		/// trajectory, calls the control point file hook, and writes the processing data CSV.
		/// errorMessage holds the text from whichever step failed.
		/// </summary>
		public bool Register(out string errorMessage)
		{
			errorMessage = "";
			// The cloud is optional; without it only the matrix, trajectory and side outputs are
			// produced, and the cloud transform further down is skipped as well.
			if(!string.IsNullOrEmpty(m_PointCloudFileToRegister))
			{
				if (!FileUtilities.ValidateFileForReading(m_PointCloudFileToRegister, "point cloud", out errorMessage))
				{
					return false;
				}
				if (!string.IsNullOrEmpty(m_RegisteredPointCloudFile) && !FolderUtilities.CreateFolderForFile(m_RegisteredPointCloudFile, "registered point cloud", out errorMessage))
				{
					return false;
				}
			}
			if (!string.IsNullOrEmpty(m_ControlPointOutFile) && !FolderUtilities.CreateFolderForFile(m_ControlPointOutFile, "control points", out errorMessage)) return false;
			
			if (!GetReferenceControlPoints(out errorMessage)) return false;
			if (!GetComparisonControlPoints(out errorMessage)) return false;

			if (!MatchPoints(out errorMessage)) return false;

			m_ProgressUpdater?.Invoke("Finding transformation between scans....");
			// Sets m_TransformationMatrix, which every transform below depends on.
			if (!AlignControlPoints(out errorMessage)) return false;
			
			if(!string.IsNullOrEmpty(m_PointCloudFileToRegister) && !string.IsNullOrEmpty(m_RegisteredPointCloudFile))
			{
				m_ProgressUpdater?.Invoke("Registering the point cloud....");
				if(!LASZFileReadWrite.ReadTransformAndWritePointsToLASZFile(m_PointCloudFileToRegister, m_RegisteredPointCloudFile, m_TransformationMatrix, out errorMessage)) return false;
			}

			if(!string.IsNullOrEmpty(m_TransformedTrajectoryOutFile))
			{
				if(!GenerateRegisteredTrajectoryFile(m_TransformedTrajectoryOutFile, out errorMessage)) return false;
			}
			
			// The base implementation writes nothing; subclasses may override it to write their
			// own control point outputs.
			if(!WriteControlPointsFiles(out errorMessage)) return false;

			// The CSV places five groups of X,Y,Z columns side by side. Its row count is the
			// longer of the two full static lists, and WriteFileLine pads shorter lists with empty
			// cells. File.CreateText is outside any try, so I/O errors here surface as exceptions
			// rather than a false return.
			if(!string.IsNullOrEmpty(m_ProcessingDataFile))
			{
				using (var fileWriter = File.CreateText(m_ProcessingDataFile))
				{
					fileWriter.WriteLine("Reference,,,,,,Comparison,,,,,,,,");
					fileWriter.WriteLine("Statics,,,Matched,,,Statics,,,Matched,,,Aligned,,");
					fileWriter.WriteLine("X,Y,Z,X,Y,Z,X,Y,Z,X,Y,Z,X,Y,Z");
					var count = Math.Max(AllReferenceStatics.Count, AllComparisonStatics.Count);
					for (var i = 0; i < count; i++)
					{
						WriteFileLine(fileWriter, i, AllReferenceStatics, ",");
						WriteFileLine(fileWriter, i, MatchedReferenceStatics, ",");
						WriteFileLine(fileWriter, i, AllComparisonStatics, ",");
						WriteFileLine(fileWriter, i, MatchedComparisonStatics, ",");
						WriteFileLine(fileWriter, i, AlignedComparisonCPs, Environment.NewLine);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Keeps the three columns of a group aligned: for example, index 2 of a two-point list
		/// writes ",," then the terminator, which gives three empty cells. Only the last group
		/// passes a newline to end the row.
		/// </summary>
		private void WriteFileLine(StreamWriter fileWriter, int index, List<GeoXYZDataPoint> statics, string end = ",")
		{
			if (index < statics.Count) fileWriter.Write(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}{3}",statics[index].X, statics[index].Y, statics[index].Z, end));
			else fileWriter.Write(string.Format(",,{0}", end));
		}

		/// <summary>
		/// Implementations must assign m_ReferenceControlPoints, and may also set
		/// m_ReferencePointType.
		/// </summary>
		protected abstract bool GetReferenceControlPoints(out string errorMessage);
		protected abstract bool GetComparisonControlPoints(out string errorMessage);

		protected virtual bool WriteControlPointsFiles(out string errorMessage)
		{
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// Lets each subclass choose which source trajectory to transform, usually by calling the
		/// protected overload below.
		/// </summary>
		protected abstract bool GenerateRegisteredTrajectoryFile(string transformedTrajectoryFileOut, out string errorMessage);

		/// <summary>
		/// A handler is chosen for the input trajectory file by the factory, and that handler
		/// transforms and writes the file using m_TransformationMatrix. It is therefore only
		/// meaningful after AlignControlPoints.
		/// </summary>
		protected bool GenerateRegisteredTrajectoryFile(string originalTrajectoryFileIn, string transformedTrajectoryFileOut, out string errorMessage)
		{
			m_ProgressUpdater?.Invoke("Registering the trajectory file...");
			if (!GarviTor.DataFiles.DataFileUtilities.TrajectoryFileHandlerFactory.ConstructHandler(originalTrajectoryFileIn, out var trajDataFile, out errorMessage)) return false;
			if(!trajDataFile.ReadTransformWrite(transformedTrajectoryFileOut, m_TransformationMatrix, out errorMessage)) return false;
			errorMessage = "";
			return true;
		}

		/// <summary>
		/// Tries the structured control point format from GarviTor.DataFiles first; this is a
		/// different type from the ControlPointFile class in this namespace. If that fails, it
		/// falls back to the x,y,z CSV reader. When both readers fail, the fallback's detailed
		/// message is replaced by a generic one.
		/// </summary>
		public static bool GetControlPointsFromControlPointsFile(string controlPointsFile, out IList<GeoXYZDataPoint> controlPoints, out string errorMessage)
		{
			controlPoints = null;
			var cpFile = new GarviTor.DataFiles.Files.ControlPointFile(controlPointsFile);
			if (cpFile.Read(out errorMessage))
			{
				controlPoints = cpFile.FileContents.ControlPoints.Select(x => x.Position).ToList();
			}
			// Older style SLAM control point file
			else if (!ControlPointFile.ReadControlPointsFromFile(controlPointsFile, out controlPoints, out errorMessage))
			{
				errorMessage = "Invalid control point file - cannot process.";
				return false;
			}

			if (controlPoints == null || controlPoints.Count < s_MinimumControlPoints)
			{
				errorMessage =
					"Too few control points in the control point file - cannot process.";
				return false;
			}

			errorMessage = "";
			return true;
		}

		protected bool GetCPsFromDiagnosticsOrTrajectory(string trajectoryFilePath, string diagnosticsFilePath, MountDetails mountDetails, string dotGarvitorFilePath, string fileID, out IList<StaticPoint> staticPositionInfo, out IList<GeoXYZDataPoint> controlPoints, out ReferencePointType referencePointType, out string errorMessage)
		{
			controlPoints = null;
			referencePointType = ReferencePointType.PositionOnly;
			// Reset on every call, so the message property describes only the last call.
			m_DiagnosticsSuppliedButNoEventsFound = false;

			m_ProgressUpdater?.Invoke($"Processing {fileID} trajectory data....");
			// Finds stationary periods on the trajectory; the sorted points and their indices are
			// kept for the waypoint interpolation below.
			if (!TrajectoryMaths.FindUniqueStatics(trajectoryFilePath, null, null, true, out var sortedTrajectoryPoints, out var trajectoryIndices, out staticPositionInfo, out errorMessage)) return false;

			// May fill in diagnosticsFilePath by extracting the file from the .garvitor archive.
			CheckForDiagnosticsFile(ref diagnosticsFilePath, mountDetails, fileID, dotGarvitorFilePath);

			if (!string.IsNullOrEmpty(diagnosticsFilePath))
			{
				m_ProgressUpdater?.Invoke($"Processing {fileID} diagnostics data....");
				var diagWaypoints = new List<DiagnosticsUserEvent>();
				if (!GarviTor.DataFiles.DataFileUtilities.UserEventUtilities.GetUserEventsOnTrajectory(DiagnosticsUserEvent.UserEventType.Waypoint, diagnosticsFilePath, trajectoryFilePath, out diagWaypoints, out errorMessage)) return false;
				// With no waypoint events, the trajectory statics from above are kept and the flag
				// records the fallback.
				if (diagWaypoints == null || diagWaypoints.Count == 0)
				{
					m_ProgressUpdater?.Invoke($"No static user events present in the {fileID}, reverting to searching trajectory for stationary periods...");
					m_DiagnosticsSuppliedButNoEventsFound = true;
				}
				else
				{
					// Waypoints replace the trajectory statics completely and carry orientation as
					// well as position, so the point type becomes PositionAndHeading.
					referencePointType = ReferencePointType.PositionAndHeading;
					staticPositionInfo = new List<StaticPoint>();
					var timeStamps = sortedTrajectoryPoints.Select(x => x.TimeStamp).ToList();
					// Maps a timestamp to a fractional trajectory index. index is passed by ref,
					// so its value carries over from one waypoint to the next.
					var lsInterpolant = new LinearScalarInterpolant(timeStamps, trajectoryIndices.ToList());
					var index = 0;
					foreach (var diagWp in diagWaypoints)
					{
						double trajectoryIndex = default;
						if (!lsInterpolant.Interpolate(diagWp.Time, ref index, out trajectoryIndex, out errorMessage, false)) return false;
						staticPositionInfo.Add(new StaticPoint(diagWp.Position.X, diagWp.Position.Y, diagWp.Position.Z,
							diagWp.Roll, diagWp.Pitch, diagWp.Heading, diagWp.Time, trajectoryIndex, index, index));
					}
				}
			}

			// The same minimum applies whether the points came from the trajectory or from
			// waypoints.
			if (staticPositionInfo.Count < s_MinimumControlPoints)
			{
				errorMessage = $"Too few control points identified in {fileID} trajectory - cannot process.";
				return false;
			}

			// Apply laser and camera scanner offsets to given points (if possible)
			if (!TrajectoryMaths.ApplyScannerOffsets(mountDetails, staticPositionInfo, out var offsetStaticPositions, out errorMessage)) return false;
			// Returns the positions after the scanner offsets for the mount have been applied, not
			// the raw trajectory positions.
			controlPoints = offsetStaticPositions.Select(x => x.XYZ).ToList();
			return true;
		}

		/// <summary>
		/// Fills in the diagnostics path by extracting it from the .garvitor archive when none was
		/// given and the mount may record user events; an unknown scanner type still tries.
		/// </summary>
		private void CheckForDiagnosticsFile(ref string diagnosticsFilePath, MountDetails mountDetails, string fileID, string dotGarvitorFilePath)
		{
			// No diagnostics file to find if mount doesn't have user events
			if (mountDetails.ScannerType != ScannerType.Unknown && !ScannerTypeUtilities.HasUserEvents(mountDetails.ScannerType)) return;
			// Nothing to do if we have diagnostics path already
			if (!string.IsNullOrEmpty(diagnosticsFilePath)) return;
			// We got no .garvitor file, so no diagnostics file can be found
			if (string.IsNullOrEmpty(dotGarvitorFilePath)) return;
			// Create an archive handler - return if not found
			var archiveHandler = ArchiveHandler.CreateArchiveCaller(out string errorMessage);
			// The archive error message is discarded; any failure leaves the path empty, and the
			// caller then uses trajectory statics.
			if (archiveHandler == null) return;
			// Extract the diagnostics file to the same folder as the .garvitor file
			var destFilePath = Path.Combine(Path.GetDirectoryName(dotGarvitorFilePath), $"{fileID.Replace(' ', '_')}_{DiagnosticsFile.DefaultName}");
			var foundDiagnostics = false;
			if (!archiveHandler.ExtractDiagnosticsFile(dotGarvitorFilePath, destFilePath, out foundDiagnostics, out errorMessage)) return;
			if (foundDiagnostics)
			{
				diagnosticsFilePath = destFilePath;
				m_ProgressUpdater?.Invoke("Diagnostics file extracted from .garvitor file.");
			}
			else
			{
				m_ProgressUpdater?.Invoke("No diagnostics file available.");
			}
		}
		
		private bool MatchPoints(out string errorMessage)
		{
			// Copies the inputs into the public lists, which later feed alignment and the
			// processing data CSV.
			AllReferenceStatics = new List<GeoXYZDataPoint>(m_ReferenceControlPoints);
			AllComparisonStatics = new List<GeoXYZDataPoint>(m_ComparisonControlPoints);
			IList<GeoXYZDataPoint> matchedReferenceStatics, matchedComparisonStatics, matchedStaticRefCps, matchedStaticCompCps;
			IList<int> matchedRefStaticsIndices, matchedCompStaticsIndices, alignedRefStaticsIndices, alignedCompStaticsIndices;
			// A null threshold selects the plain matcher; a value selects the threshold matcher.
			// Both are built with the literal 3 as their third argument.
			if (!m_MatchThreshold.HasValue)
			{
				m_ProgressUpdater?.Invoke("Matching points (no threshold)...");
				var pointMatcher = new PointMatching(AllReferenceStatics, AllComparisonStatics, 3);
				if (!pointMatcher.MatchPoints(out matchedReferenceStatics, out matchedComparisonStatics,
					out matchedStaticRefCps, out matchedStaticCompCps, out matchedRefStaticsIndices,
					out matchedCompStaticsIndices, out alignedRefStaticsIndices,
					out alignedCompStaticsIndices, out errorMessage)) return false;
			}
				// Point matching by threshold
			else
			{
				m_ProgressUpdater?.Invoke($"Matching points with a threshold of {m_MatchThreshold.Value}...");
				var pointMatcher = new ControlPointMatching(AllReferenceStatics, AllComparisonStatics, 3, m_MatchThreshold.Value);
				// The token source is local and never cancelled, so threshold matching always runs
				// to completion.
				var cancellationTokenSource = new System.Threading.CancellationTokenSource();
				var cancellationToken = cancellationTokenSource.Token;
				if (!pointMatcher.MatchPoints(cancellationToken, out matchedReferenceStatics, out matchedComparisonStatics,
					out matchedStaticCompCps, out matchedStaticRefCps, out matchedRefStaticsIndices,
					out matchedCompStaticsIndices, out alignedCompStaticsIndices,
					out alignedRefStaticsIndices, out errorMessage)) return false;
			}
			// Only the matched points and their indices are kept; the other matcher outputs are
			// discarded.
			MatchedReferenceStatics = matchedReferenceStatics.ToList();
			MatchedComparisonStatics = matchedComparisonStatics.ToList();
			MatchedReferenceIndices = matchedRefStaticsIndices.ToList();
			MatchedComparisonIndices = matchedCompStaticsIndices.ToList();

			m_ProgressUpdater?.Invoke($"{MatchedReferenceStatics.Count} points matched.");

			return true;
		}

		/// <summary>
		/// Needs MatchPoints to have run first. The matched pairs determine the transform, which is
		/// applied to every comparison static to give AlignedComparisonCPs, and it also sets
		/// m_TransformationMatrix. The per-point errors are requested but not kept.
		/// </summary>
		public bool AlignControlPoints(out string errorMessage)
		{
			errorMessage = "";
			IList<GeoXYZDataPoint> alignedComparisonCPs = AlignedComparisonCPs;
			IList<GeoXYZDataPoint> errors = null;
			if (!ControlPointAligner.AlignControlPoints(AllComparisonStatics, MatchedReferenceStatics, MatchedComparisonStatics, null, ref alignedComparisonCPs, ref errors, out m_TransformationMatrix, out errorMessage)) return false;
			AlignedComparisonCPs = alignedComparisonCPs.ToList();
			return true;
		}
	}
}
