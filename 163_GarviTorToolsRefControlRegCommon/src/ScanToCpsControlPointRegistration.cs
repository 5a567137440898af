/*
 * Registers a scan to surveyed control points. The reference points come from a control point
 * file, and the comparison points come from the scan's trajectory statics or diagnostics
 * waypoints. The base class then matches and aligns them and writes the outputs. The trajectory
 * transformed afterwards is the same scan trajectory that supplied the comparison points.
 */
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.Hardware.Mounts;
using GarviTor.Registration.ICP;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PointMatching;
using GarviTor.Utilities.FileHandling;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using GarviTor.Revo.DataProcessing;

namespace GarviTor.Tools.RefControlReg.Common
{
	public class ScanToCpsControlPointRegistration : ControlPointRegistration
	{
		private readonly string m_ControlPointFile;
		private readonly MountDetails m_MountDetails;

		/// <summary>
		/// No control point output path is passed to the base, so it stays empty and Register skips
		/// creating a folder for it.
		/// </summary>
		public ScanToCpsControlPointRegistration(string pointCloudFile, string controlPointFile, string zebTrajectoryFile, string diagnosticsFilePath, string dotGarvitorFilePath, MountDetails mountDetails, double? matchThreshold, string outputFilePath, Action<string> progressUpdater, string trajectoryOutFilePath = "", string processingDataFile = "")
			: base(zebTrajectoryFile, diagnosticsFilePath, dotGarvitorFilePath, pointCloudFile, outputFilePath, progressUpdater, trajectoryOutFilePath, processingDataFile, matchThreshold)
		{
			m_ControlPointFile = controlPointFile;
			m_MountDetails = mountDetails;
		}

		protected override bool GetReferenceControlPoints(out string errorMessage)
		{
			// Fails unless at least three points are read, in either the structured or the CSV
			// format.
			return GetControlPointsFromControlPointsFile(m_ControlPointFile, out m_ReferenceControlPoints, out errorMessage);
		}

		protected override bool GetComparisonControlPoints(out string errorMessage)
		{
			// "scan" appears in progress messages and in the extracted diagnostics file name. The
			// static point details are discarded, and the point type becomes PositionAndHeading
			// when waypoints are used.
			return GetCPsFromDiagnosticsOrTrajectory(m_ZebTrajectoryFile, m_DiagnosticsFile, m_MountDetails, m_DotGarvitorFile, "scan", out _, out m_ComparisonControlPoints, out m_ReferencePointType, out errorMessage);
		}
		
		protected override bool GenerateRegisteredTrajectoryFile(string transformedTrajectoryFileOut, out string errorMessage)
		{
			// Writes the transformed scan trajectory using the matrix found by alignment.
			return base.GenerateRegisteredTrajectoryFile(m_ZebTrajectoryFile, transformedTrajectoryFileOut, out errorMessage);
		}
	}
}
