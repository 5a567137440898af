/*
 * Reads the control points of one scan, taken from its diagnostics or trajectory file, and writes
 * them to a control point file. It reuses the registration base class only for its loading helper.
 * After construction, the single useful entry point is ExtractControlPoints. The three
 * registration overrides always fail, so the matching and transform workflow cannot run through
 * this class.
 */
using GarviTor.Hardware.Mounts;
using GarviTor.Spatial;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using System;

namespace GarviTor.Tools.RefControlReg.Common.Registration
{
    public class ControlPointExtractor : ControlPointRegistration
    {
        private readonly string m_ControlPointOutFile;
        private readonly bool m_AddNameColumn;
        private readonly MountDetails m_MountDetails;

        public ControlPointExtractor(string zebTrajectoryFile, string diagnosticsFilePath, string dotGarvitorFile, 
            string controlPointFileOut, bool addNameColumn, MountDetails mountDetails, Action<string> progressUpdater) : 
            base(zebTrajectoryFile, diagnosticsFilePath, dotGarvitorFile, "", "", progressUpdater)
        {
            m_ControlPointOutFile = controlPointFileOut;
            m_AddNameColumn = addNameColumn;
            m_MountDetails = mountDetails;
        }

        /// <summary>
        /// Returns true only when points were loaded, at least one was found, the output folder
        /// exists and the file was written. On any failure, errorMessage carries the reason from
        /// the step that stopped it.
        /// </summary>
        public bool ExtractControlPoints(out string errorMessage)
        {
            errorMessage = null;

            // The trajectory points are discarded, and the detected point type is kept in the base
            // field m_ReferencePointType.
            if (!GetCPsFromDiagnosticsOrTrajectory(m_ZebTrajectoryFile, m_DiagnosticsFile, m_MountDetails, m_DotGarvitorFile,
                    "scan", out _, out var controlPoints, out m_ReferencePointType, out errorMessage)) 
                return false;
            // A null or empty list is treated as failure, so no empty output file is written.
            if (controlPoints.IsNullOrEmpty())
            {
                errorMessage = "No control points found.";
                return false;
            }

            // The folder is created before writing so that a new output path does not make the
            // write fail.
            if (!FolderUtilities.CreateFolderForFile(m_ControlPointOutFile, "control points", out errorMessage)) 
                return false;
            return ControlPointFile.WriteControlPointsToFile(m_ControlPointOutFile, controlPoints, m_AddNameColumn, out errorMessage);
        }

        protected override bool GetReferenceControlPoints(out string errorMessage)
        {
            errorMessage = "Method not applicable to application.";
            return false;
        }

        protected override bool GetComparisonControlPoints(out string errorMessage)
        {
            errorMessage = "Method not applicable to application.";
            return false;
        }

        protected override bool GenerateRegisteredTrajectoryFile(string transformedTrajectoryFileOut, out string errorMessage)
        {
            errorMessage = "Method not applicable to application.";
            return false;
        }
    }
}
