/*
 * Registers a comparison scan onto a reference scan using control points read from each scan's
 * diagnostics or trajectory. The base class drives the workflow: it calls the two
 * Get*ControlPoints overrides, matches the points, and fills the matched index lists and
 * m_TransformationMatrix. It then calls WriteControlPointsFiles. That method writes two GsRef JSON
 * files: the matched reference points unchanged, and the matched comparison points moved into the
 * reference frame. Both files get scanner offsets and the same rounded translation. The trajectory
 * point lists must be loaded before writing, because the write and translation steps index into
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviTor.DataFiles.Files;
using GarviTor.DataFiles.Files.Abstracts;
using GarviTor.General.FileHandling;
using GarviTor.Hardware.Mounts;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;

namespace GarviTor.Tools.RefControlReg.Common
{
    public class ScanToScanControlPointRegistration : ControlPointRegistration
    {
        // The output file name constants
        private const string s_ReferenceControlPointsFilePrefix = "matched-";
        /// <summary>
        /// Output names are built from a .garvitor file name without its extension: "matched-" goes
        /// before the reference name, and this suffix goes after the comparison name.
        /// </summary>
        private const string s_AlignedFileSuffix = "_registered";

        // File-specific stuff

        private readonly string m_ComparisonZebTrajectoryFile;
        private readonly string m_ComparisonDiagnosticsFilePath;
        private readonly string m_ComparisonDotGarvitorFilePath;
        private readonly MountDetails m_ReferenceMountDetails;
        private readonly MountDetails m_ComparisonMountDetails;
        /// <summary>
        /// These lists are filled by the Get*ControlPoints overrides and are indexed by the base's
        /// matched index lists when writing.
        /// </summary>
        private IList<StaticPoint> m_ReferenceTrajectoryPoints;
        private IList<StaticPoint> m_ComparisonTrajectoryPoints;
        /// <summary>
        /// Stays Unknown until GetComparisonControlPoints sets it.
        /// </summary>
        private ReferencePointType m_ComparisonPointType = ReferencePointType.Unknown;


        /// <summary>
        /// The reference scan's inputs go to the base class, while the comparison scan's paths and
        /// mount are kept here.
        /// </summary>
        public ScanToScanControlPointRegistration(string pointCloudFile, string referenceZebTrajectoryFile, string comparisonZebTrajectoryFile, string outputFilePath,
            string referenceDiagnosticsFilePath, string comparisonDiagnosticsFilePath, string referenceDotGarvitorFilePath, string comparisonDotGarvitorFilePath,
            MountDetails referenceMountDetails, MountDetails comparisonMountDetails, double? matchThreshold, string controlPointFileOut,
            Action<string> progressUpdater, string trajectoryOutFilePath = "", string processingDataFile="") :
            base(referenceZebTrajectoryFile, referenceDiagnosticsFilePath, referenceDotGarvitorFilePath, pointCloudFile,
                outputFilePath, progressUpdater, trajectoryOutFilePath, processingDataFile, matchThreshold, controlPointFileOut)
        {
            m_ComparisonZebTrajectoryFile = comparisonZebTrajectoryFile;
            m_ComparisonDiagnosticsFilePath = comparisonDiagnosticsFilePath;
            m_ComparisonDotGarvitorFilePath = comparisonDotGarvitorFilePath;
            m_ReferenceMountDetails = referenceMountDetails;
            m_ComparisonMountDetails = comparisonMountDetails;

        }

        protected override bool GetReferenceControlPoints(out string errorMessage)
        {
            return GetCPsFromDiagnosticsOrTrajectory(m_ZebTrajectoryFile, m_DiagnosticsFile, m_ReferenceMountDetails, m_DotGarvitorFile, "reference scan",
                    out m_ReferenceTrajectoryPoints, out m_ReferenceControlPoints, out m_ReferencePointType, out errorMessage);
        }

        protected override bool GetComparisonControlPoints(out string errorMessage)
        {
            return GetCPsFromDiagnosticsOrTrajectory(m_ComparisonZebTrajectoryFile, m_ComparisonDiagnosticsFilePath, m_ComparisonMountDetails,
                m_ComparisonDotGarvitorFilePath, "comparison scan", out m_ComparisonTrajectoryPoints, out m_ComparisonControlPoints,
                out m_ComparisonPointType, out errorMessage);
        }

        protected override bool GenerateRegisteredTrajectoryFile(string transformedTrajectoryFileOut, out string errorMessage)
        {
            // The comparison trajectory is the source, because it is the scan being moved onto the
            // reference.
            return GenerateRegisteredTrajectoryFile(m_ComparisonZebTrajectoryFile, transformedTrajectoryFileOut, out errorMessage);
        }

        protected override bool WriteControlPointsFiles(out string errorMessage)
        {
            // The && stops after a failed reference write, leaving the comparison file unwritten
            // and errorMessage describing the reference failure.
            return WriteReferencePoints(out errorMessage) && WriteAlignedComparisonPoints(out errorMessage);
        }

        private bool WriteReferencePoints(out string errorMessage)
        {
            // Folder choice: the reference .garvitor folder, replaced by the registered point
            // cloud's folder when one is set.
            string outFolder = Path.GetDirectoryName(m_DotGarvitorFile);
            if (!string.IsNullOrEmpty(m_RegisteredPointCloudFile))
                outFolder = Path.GetDirectoryName(m_RegisteredPointCloudFile);
            return WriteControlPoints(MatchedReferenceIndices.Select(x => m_ReferenceTrajectoryPoints[x]).ToList(), m_ReferenceMountDetails, m_ReferencePointType, m_DotGarvitorFile,
                outFolder, s_ReferenceControlPointsFilePrefix + Path.GetFileNameWithoutExtension(m_DotGarvitorFile), out errorMessage);
        }
        private bool WriteAlignedComparisonPoints(out string errorMessage)
        {
            // Only the comparison points are transformed, so both files end up in the reference
            // scan's frame.
            var transformedMatchedComparisonTrajectoryPoints = MatchedComparisonIndices
                .Select(x => m_ComparisonTrajectoryPoints[x])
                .Select(x => x.TransformPoint(m_TransformationMatrix)).ToList();
            // Folder precedence: registered point cloud folder, then transformed trajectory
            // folder, then the comparison .garvitor folder.
            string outFolder = Path.GetDirectoryName(m_ComparisonDotGarvitorFilePath);
            if (!string.IsNullOrEmpty(m_RegisteredPointCloudFile))
                outFolder = Path.GetDirectoryName(m_RegisteredPointCloudFile);
            else if (!string.IsNullOrEmpty(m_TransformedTrajectoryOutFile))
                outFolder = Path.GetDirectoryName(m_TransformedTrajectoryOutFile);
            return WriteControlPoints(transformedMatchedComparisonTrajectoryPoints, m_ComparisonMountDetails, m_ComparisonPointType, m_ComparisonDotGarvitorFilePath,
                  outFolder, Path.GetFileNameWithoutExtension(m_ComparisonDotGarvitorFilePath) + s_AlignedFileSuffix, out errorMessage);
        }


        private bool WriteControlPoints(List<StaticPoint> trajectoryPoints, MountDetails mountDetails, ReferencePointType referencePointType,
            string dotGarviTorFilePath, string outputFolder, string outputFileName, out string errorMessage)
        {
            // Derives scanner positions from the trajectory points using the mount's offsets. A
            // failure here aborts the write with the reason in errorMessage.
            if (!TrajectoryMaths.ApplyScannerOffsets(mountDetails, trajectoryPoints, out IList<StaticPoint> scannerPoints, out errorMessage))
                return false;
            List<StaticPoint> translatedCPPoints = trajectoryPoints;
            List<StaticPoint> translatedScannerPoints = scannerPoints.ToList();
            // The shift is computed from the first comparison trajectory point, so both output
            // files receive the same translation. When no shift is needed, translation stays null
            // and the points are used as they are.
            if (NeedToTranslate(translatedScannerPoints[0].XYZ, out GeoXYZDataPoint translation))
            {
                translatedCPPoints = trajectoryPoints.Select(x => x.TranslatePoint(translation)).ToList();
                translatedScannerPoints = scannerPoints.Select(x => x.TranslatePoint(translation)).ToList();
            }
            // Names are the prefix followed by 1, 2, 3 and so on, one per point, in list order.
            string controlPointNamePrefix = referencePointType == ReferencePointType.ControlPoint
                ? UserEvent.UserEventTypeMetadataPairs[UserEvent.UserEventType.ControlPoint].ControlPointNameIdentifyingCharacters
                : GsRefFileContents.StationaryPeriodDefaultNamePrefix;
            List<string> controlPointNames = Enumerable.Range(1, translatedCPPoints.Count)
                .Select(x => $"{controlPointNamePrefix}{x}").ToList();

            var refFileContents = new GsRefFileContents();
            // The translation is stored with the points, so the file records the shift that was
            // applied.
            if (!refFileContents.CreateFromCPRData(referencePointType, Path.GetFileNameWithoutExtension(dotGarviTorFilePath), mountDetails,
                translation, controlPointNames, translatedCPPoints, translatedScannerPoints, out errorMessage)) return false;
            // Any extension on the built name is replaced with the GsRef extension.
            // CreateDirectory does nothing if the folder already exists.
            string filePath = Path.ChangeExtension(Path.Combine(outputFolder, outputFileName), FileTypeUtilities.GsRefFileExtension);
            Directory.CreateDirectory(outputFolder);
            return new GsRefJsonFile(filePath) { FileContents = refFileContents }.Write(out errorMessage);
        }

        /// <summary>
        /// Rounds each coordinate of the first comparison point to the nearest hundred. It reports
        /// a translation only when at least one rounded value is non-zero, for example when the
        /// point lies 50 or more units from the origin on some axis.
        /// </summary>
        private bool NeedToTranslate(GeoXYZDataPoint xYZ, out GeoXYZDataPoint translation)
        {
            translation = null;
            double x = GetCoordinateOffset(m_ComparisonTrajectoryPoints[0].XYZ.X);
            double y = GetCoordinateOffset(m_ComparisonTrajectoryPoints[0].XYZ.Y);
            double z = GetCoordinateOffset(m_ComparisonTrajectoryPoints[0].XYZ.Z);
            if (x != 0 || y != 0 || z != 0)
            {
                translation = new GeoXYZDataPoint(x, y, z);
                return true;
            }
            return false;
        }

        private double GetCoordinateOffset(double coordinate)
        {
            // Example: 512345.6 / 100 = 5123.456, which rounds to 5123 and gives 512300.
            // Math.Round defaults to rounding midpoints to even, so 50 gives 0 and 150 gives 200.
            return Math.Round(coordinate / 100) * 100;
        }
    }
}
