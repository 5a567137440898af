/*
 * Turns a scanner trajectory and a file of surveyed control points into a survey file. The survey
 * file pairs each control point's name and position with the time the scanner stood still on it.
 * The class then runs external executables that adjust the trajectory to those points, and writes
 * viewer, reference and dashboard files from their error report. ProduceSurveyFile runs the survey
 * stages in a fixed order: read control points and find statics, apply scanner offsets, match
 * statics to control points, then optionally align and pick the best matches before writing. Each
 * stage fills private fields that later stages and the public properties read, so calling a later
 * public step first leaves it working on null or stale lists. Progress text goes through one
 * optional callback, which also receives each output line of the child processes.
 */
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using static GarviTor.Tools.AdjustToControl.Common.A2CUtilities;
using GarviTor.Connect.ApplicationInfo;
using GarviTor.Connect.Viewer;
using GarviTor.DataFiles.DataFileUtilities;
using GarviTor.DataFiles.Files;
using GarviTor.DotGarviTorUtilities;
using GarviTor.General;
using GarviTor.General.Extensions;
using GarviTor.General.FileHandling;
using GarviTor.General.ProcessHandling;
using GarviTor.Hardware.Mounts;
using GarviTor.Registration;
using GarviTor.Registration.ICP;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.DataStructures;
using GarviTor.Spatial.Interpolants;
using GarviTor.Spatial.PointMatching;
using GarviTor.Types;
using GarviTor.Utilities.Collections;
using GarviTor.Utilities.FileHandling;
using YamlDotNet.Serialization;

namespace GarviTor.Tools.AdjustToControl.Common
{
    public class AdjustToControlProcessor
    {
        #region Constants

        /// <summary>
        /// ProduceSurveyFile writes to this name in the trajectory file's folder when the long
        /// constructor is given no survey path.
        /// </summary>
        public static string DefaultSurveyFileName { get; } = "a2c-survey.txt";

        private const string s_RigidA2CExe = "controlpoint_rigid.exe";
        private const string s_NrrSlamExe = "nrrslam.exe";
        /// <summary>
        /// Prefix pointing one folder up; every resource lookup below passes the path both with and
        /// without this prefix.
        /// </summary>
        private static readonly string s_RelativeExecutablePath = ".." + Path.DirectorySeparatorChar;
        private static readonly string s_SlamConfigDirectory = "slam-config" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Environment override files are looked up in this subfolder, while the base configs and
        /// the Revo RT override come from slam-config itself.
        /// </summary>
        private static readonly string s_SlamReprocessingConfigDirectory = Path.Combine("slam-config", "reprocessing") + Path.DirectorySeparatorChar;
        private const string s_HorizonConfigFile = @"revo2.config";
        private const string s_HorizonConfinedOverrideConfigFile = @"Horizon-Confined-config.override";
        private const string s_HorizonForestOverrideConfigFile = @"Horizon-Forest-config.override";
        private const string s_HorizonIndoorOverrideConfigFile = @"Horizon-Indoor-config.override";
        private const string s_HorizonOpenOverrideConfigFile = @"Horizon-Open-config.override";
        private const string s_HorizonTunnelOverrideConfigFile = @"Horizon-Tunnel-config.override";
        private const string s_HorizonUAVOverrideConfigFile = @"Horizon-UAV-config.override";
        private const string s_HorizonVehicleOverrideConfigFile = @"Horizon-Vehicle-config.override";
        private const string s_RevoSlamConfigFile = @"revo.config";
        private const string s_RevoRtSlamConfigFile = @"revo-rt.config.override";
        private const string s_RevoConfinedOverrideConfigFile = @"Revo-Confined-config.override";
        private const string s_RevoForestOverrideConfigFile = @"Revo-Forest-config.override";
        private const string s_RevoIndoorOverrideConfigFile = @"Revo-Indoor-config.override";
        private const string s_RevoOpenOverrideConfigFile = @"Revo-Open-config.override";
        private const string s_RevoTunnelOverrideConfigFile = @"Revo-Tunnel-config.override";
        private const string s_OrbisSlamConfigFile = @"orbis.config";
        private const string s_OrbisConfinedOverrideConfigFile = @"Orbis-Confined-config.override";
        private const string s_OrbisForestOverrideConfigFile = @"Orbis-Forest-config.override";
        private const string s_OrbisIndoorOverrideConfigFile = @"Orbis-Indoor-config.override";
        private const string s_OrbisOpenOverrideConfigFile = @"Orbis-Open-config.override";
        private const string s_OrbisTunnelOverrideConfigFile = @"Orbis-Tunnel-config.override";
        private const string s_OrbisUAVOverrideConfigFile = @"Orbis-UAV-config.override";
        private const string s_OrbisVehicleOverrideConfigFile = @"Orbis-Vehicle-config.override";
        /// <summary>
        /// RenameErrorFile expects each run to leave its error report in the output folder under
        /// this name. It moves the report to one of the next two names, so the rigid and non-rigid
        /// reports can sit side by side.
        /// </summary>
        private const string s_DefaultErrorFile = @"survey_err.txt";
        private const string s_RigidErrorFile = @"survey_err_rigid.txt";
        private const string s_NonRigidErrorFile = @"survey_err_non_rigid.txt";
        /// <summary>
        /// Aligned trajectory that the non-rigid run leaves in its output folder; both the error
        /// report step and the .gs-ref writer read it from there.
        /// </summary>
        private const string s_NonRigidAlignedTrajectoryFile = @"results_traj.txt";

        /// <summary>
        /// From the Revo/Horizon scanner drawings:
        /// 
        /// Dist. lens centre to mounting flange; 118 + 118 = 236mm.
        /// If camera is attached, add 6 mm: 236 + 6 mm = 242mm.
        /// </summary>
        private const double s_RevoNoCameraZOffset = 0.118 + 0.118;
        /// <summary>
        /// WriteSurveyFile uses this value for Revo_SS_camera and Revo_RT, and the 0.236 m value
        /// above for Revo_SS and Revo_MS.
        /// </summary>
        private const double s_RevoWithCameraZOffset = 0.242;

        /// <summary>
        /// Sine and cosine of the Horizon tilt about Y, computed once from the degree constant and
        /// used only to build the matrix below.
        /// </summary>
        private static readonly double s_SinOfTilt = Math.Sin(Trig.DegreeToRadian(RevoTrajectoryRPHPoint.HorizonRotationAroundYDegrees));
        private static readonly double s_CosOfTilt = Math.Cos(Trig.DegreeToRadian(RevoTrajectoryRPHPoint.HorizonRotationAroundYDegrees));

        /// <summary>
        /// Homogeneous 4x4 rotation about the Y axis by the tilt angle, with no translation part.
        /// For a vector (x, y, z) it gives x·cos + z·sin, then y unchanged, then −x·sin + z·cos.
        /// WriteSurveyFile applies it to the Horizon/Orbis trajectory offset to get the scanner
        /// offset written into the survey file.
        /// </summary>
        private static readonly Matrix<double> s_ScannerTiltTransformMatrix = Matrix<double>.Build.DenseOfRowArrays(
                new double[] { s_CosOfTilt, 0, s_SinOfTilt, 0 },
                new double[] { 0, 1, 0, 0 },
                new double[] { -s_SinOfTilt, 0, s_CosOfTilt, 0 },
                new double[] { 0, 0, 0, 1 }
            );

        #endregion

        #region Properties and fields

        #region Process parameters

        /// <summary>
        /// Write-only. Every use in the class is null-conditional except in WriteMatchStatistics,
        /// which returns at once when no callback is set.
        /// </summary>
        public Action<string> ProgressUpdate
        {
            set
            {
                m_ProgressUpdate = value;
            }
        }

        public IList<string> ControlPointNames
        {
            get
            {
                return m_ControlPointNames;
            }
        }

        /// <summary>
        /// Filled by ReadCPsAndGetStatics from the trajectory file; the stored array itself is
        /// returned, so changes made by a caller show up here too.
        /// </summary>
        public RevoTrajectoryPoint[] TrajectoryPoints
        {
            get
            {
                var points = m_TrajectoryPoints;
                return points;
            }
        }

        /// <summary>
        /// Paired by index with TrajectoryPoints when ReadCPsAndGetStatics builds its velocity
        /// interpolant over time stamps.
        /// </summary>
        public double[] Velocities
        {
            get
            {
                return m_Velocities;
            }
        }

        public IList<GeoXYZDataPoint> AllReferenceControlPoints
        {
            get
            {
                return m_AllReferenceControlPoints;
            }
        }

        /// <summary>
        /// Either the stationary periods found in the trajectory or, when point user events exist,
        /// one entry per event; no scanner offsets have been applied yet.
        /// </summary>
        public IList<StaticPoint> AllComparisonStaticsBeforeLeverArms
        {
            get
            {
                return m_AllComparisonStaticsBeforeLeverArms;
            }
        }

        /// <summary>
        /// Statics after ApplyScannerOffsets. Matching uses their XYZ, alignment uses the whole
        /// list, and survey times are looked up in it by comparison index.
        /// </summary>
        public IList<StaticPoint> AllComparisonStatics
        {
            get
            {
                return m_AllComparisonStatics;
            }
        }

        #region MatchedControlPoints calculations

        public IList<GeoXYZDataPoint> MatchedReferenceControlPoints
        {
            get
            {
                return m_MatchedReferenceControlPoints;
            }
        }

        /// <summary>
        /// Comparison points from the matcher's first matching count set. The Align methods pass it
        /// to the aligner, and GetBestMatches works from the aligned copy that comes back.
        /// </summary>
        public IList<GeoXYZDataPoint> FirstMatchingCountComparisonControlPoints
        {
            get
            {
                return m_FirstMatchingCountComparisonControlPoints;
            }
        }

        /// <summary>
        /// Indices into AllReferenceControlPoints, after AdjustIndices maps the matcher's output
        /// back through any index list given to MatchPoints; SetMatchedPoints can also set them
        /// directly.
        /// </summary>
        public IList<int> MatchedReferenceControlPointIndices
        {
            get
            {
                return m_MatchedReferenceControlPointIndices;
            }
        }

        /// <summary>
        /// Indices into AllComparisonStatics. WriteSurveyFile and WriteMatchStatistics treat entry
        /// i here and entry i of MatchedReferenceControlPointIndices as one pair, so the two lists
        /// must stay in step.
        /// </summary>
        public IList<int> MatchedComparisonControlPointIndices
        {
            get
            {
                return m_MatchedComparisonControlPointIndices;
            }
        }

        /// <summary>
        /// Every comparison static moved into the reference frame by the last successful Align
        /// call. When FinalMatches is null, WriteMatchStatistics measures separations against this
        /// list.
        /// </summary>
        public IList<GeoXYZDataPoint> AlignedAllComparisonPoints { get; private set; }

        /// <summary>
        /// Set by GetBestMatches to one entry per reference index, and possibly trimmed by the
        /// maximum separation. ReadCPsAndGetStatics, MatchPoints and both Align methods reset it to
        /// null, so a list from an earlier pass is not written with newer matches.
        /// </summary>
        public List<PointMatchDistance> FinalMatches { get; private set; }

        #endregion

        #endregion

        #region Input/Output

        /// <summary>
        /// Starts as marker-file capture. ReadCPsAndGetStatics switches it to SLAM reference points
        /// when point user events replace the stationary periods. WriteGsRefFile records it in the
        /// .gs-ref output.
        /// </summary>
        public ReferencePointType ControlPointCaptureType { get; private set; } = ReferencePointType.ControlPointMarkerFile;

        #endregion

        /// <summary>
        /// The scanner type held here picks the SLAM config files, the scanner offsets and whether
        /// the survey file gets a Z raise or a tilted offset.
        /// </summary>
        private MountDetails m_MountDetails = new MountDetails();

        private string m_ZebTrajectoryFileIn;
        private string m_PointCloudFileIn;
        private string m_ControlPointsFileIn;
        private string m_DotGarvitorFileIn;
        private string m_DiagnosticsFileIn;
        private string m_SurveyFileOut;

        /// <summary>
        /// Null values are passed to TrajectoryMaths.FindUniqueStatics as they are.
        /// </summary>
        private double? m_VelocityThreshold;
        private uint? m_MinimumStaticDurationS;
        private bool m_RemoveDuplicates = true;
        /// <summary>
        /// A non-null value makes ProduceSurveyFile run alignment and best-match selection, and
        /// makes WriteSurveyFile prefer FinalMatches over the plain matched lists.
        /// </summary>
        private uint? m_ExpectedControlPoints;
        /// <summary>
        /// The 0.2 default selects ControlPointMatching, but SetMatchingParameters overwrites it
        /// with whatever it is given, and null switches MatchPoints to PointMatching.
        /// </summary>
        private double? m_MatchThreshold = 0.2;
        /// <summary>
        /// Upper limit on FinalMatches distances, applied in ProduceSurveyFile; null keeps every
        /// match.
        /// </summary>
        private double? m_MaxFinalSeparation;
        /// <summary>
        /// Both the control point file and the set of comparison statics must hold at least this
        /// many points, or reading and matching stop with an error.
        /// </summary>
        private uint m_MinimumControlPoints = PointMatching.DefaultMinimumControlPoints;

        private PointMatching.DistanceTypes m_DistanceType;

        private EnvironmentType m_EnvironmentType;

        private Action<string> m_ProgressUpdate;

        #endregion

        #region Working fields

        /// <summary>
        /// Set by the setters, directly or through the constructors. ReadCPsAndGetStatics checks
        /// the first flag and MatchPoints checks the second, and each refuses to run without it.
        /// </summary>
        private bool m_VelocityProcessingParametersSet;
        private bool m_MatchingParametersSet;

        private IList<String> m_ControlPointNames;
        private RevoTrajectoryPoint[] m_TrajectoryPoints;
        private double[] m_Velocities;
        private IList<GeoXYZDataPoint> m_AllReferenceControlPoints;
        private IList<StaticPoint> m_AllComparisonStaticsBeforeLeverArms;
        private IList<StaticPoint> m_AllComparisonStatics;

        private IList<GeoXYZDataPoint> m_MatchedReferenceControlPoints;
        private IList<GeoXYZDataPoint> m_MatchedComparisonControlPoints;
        /// <summary>
        /// The matcher returns these first matching count lists alongside the final matched lists;
        /// only the Align methods and GetBestMatches read them.
        /// </summary>
        private IList<GeoXYZDataPoint> m_FirstMatchingCountReferenceControlPoints;
        private IList<GeoXYZDataPoint> m_FirstMatchingCountComparisonControlPoints;
        private IList<int> m_MatchedReferenceControlPointIndices;
        private IList<int> m_MatchedComparisonControlPointIndices;
        private IList<int> m_FirstMatchingCountReferenceControlPointIndices;
        private IList<int> m_FirstMatchingCountComparisonControlPointIndices;

        /// <summary>
        /// Filled through a ref argument by the aligner. GetBestMatches requires its count to equal
        /// the first matching count reference list, because it indexes both with the same loop
        /// bounds.
        /// </summary>
        private IList<GeoXYZDataPoint> m_AlignedMatchingCountComparisonPoints;

        #endregion

        #region Nested classes

        /// <summary>
        /// One candidate pairing in GetBestMatches: a reference index and a comparison index, both
        /// in the full lists, plus their separation after alignment.
        /// </summary>
        public class PointMatchDistance
        {
            public int ReferenceIndex { get; private set; }
            public int ComparisonIndex { get; private set; }
            public double Distance { get; private set; }

            public PointMatchDistance(int referenceIndex, int comparisonIndex, double distance)
            {
                ReferenceIndex = referenceIndex;
                ComparisonIndex = comparisonIndex;
                Distance = distance;
            }
        }

        /// <summary>
        /// Serialized by WriteA2CYamlFile for the non-rigid run. It gives an nrrslam block with
        /// global state paths and a parameters/constraints block naming the survey file. The
        /// YamlMember aliases supply the key names.
        /// </summary>
        private class ParameterFileContents
        {
            [YamlMember(Alias = "nrrslam")]
            public NrrSlam NrrSlam { get; set; }

            [YamlMember(Alias = "parameters")]
            public Parameters Parameters { get; set; }
        }

        private class NrrSlam
        {
            /// <summary>
            /// Forced to double-quoted style in the output; the other values keep the serializer's
            /// default style.
            /// </summary>
            [YamlMember(Alias = "loadGlobalState", ScalarStyle = YamlDotNet.Core.ScalarStyle.DoubleQuoted)]
            public string LoadGlobalState { get; set; }

            [YamlMember(Alias = "saveGlobalState")]
            public string SaveGlobalState { get; set; }
        }

        private class Parameters
        {
            [YamlMember(Alias = "constraints")]
            public Constraints Constraints { get; set; }
        }

        private class Constraints
        {
            [YamlMember(Alias = "surveyFile")]
            public string SurveyFile { get; set; }
        }

        #endregion

        /// <summary>
        /// Leaves files, flags and mount details at their defaults. The setters must be called
        /// before ReadCPsAndGetStatics or MatchPoints will run.
        /// </summary>
        public AdjustToControlProcessor()
        {
        }

        /// <summary>
        /// Routing through the setters marks both parameter sets as given, even when every value
        /// passed is null.
        /// </summary>
        private AdjustToControlProcessor(
                string zebTrajectoryFileIn, string controlPointsFileIn, string dotGarvitorFileIn, string diagnosticsFileIn,
                double? velocityThreshold, uint? minimumStaticDurationS,
                double? matchThreshold, uint? expectedControlPoints, bool removeDuplicates, uint? minimumControlPoints,
                EnvironmentType environmentType, Action<string> onProgressUpdate)
        {
            SetImportFiles(zebTrajectoryFileIn, controlPointsFileIn, dotGarvitorFileIn, diagnosticsFileIn);
            SetVelocityProcessingInformation(velocityThreshold, minimumStaticDurationS, removeDuplicates);
            SetMatchingParameters(matchThreshold, expectedControlPoints, minimumControlPoints);

            m_EnvironmentType = environmentType;

            m_ProgressUpdate = onProgressUpdate;
        }

        public AdjustToControlProcessor(
                string zebTrajectoryFileIn, string controlPointsFileIn, string dotGarvitorFileIn, string diagnosticsFileIn,
                MountDetails mountDetails,
                double? velocityThreshold, uint? minimumStaticDurationS,
                double? matchThreshold, uint? expectedControlPoints, bool removeDuplicates, double? maxFinalSeparation, uint? minimumControlPoints,
                string surveyFileOut, string pointCloudFileIn,
                EnvironmentType environmentType, Action<string> onProgressUpdate)
                : this(zebTrajectoryFileIn, controlPointsFileIn, dotGarvitorFileIn, diagnosticsFileIn, velocityThreshold, minimumStaticDurationS, matchThreshold, expectedControlPoints, removeDuplicates, minimumControlPoints, environmentType, onProgressUpdate)
        {
            m_MountDetails = mountDetails;
            m_MaxFinalSeparation = maxFinalSeparation;
            // For example, a trajectory at scans/traj.txt with no survey path gives
            // scans/a2c-survey.txt.
            if (string.IsNullOrEmpty(surveyFileOut))
            {
                m_SurveyFileOut = Path.Combine(Path.GetDirectoryName(m_ZebTrajectoryFileIn), DefaultSurveyFileName);
            }
            else
            {
                m_SurveyFileOut = surveyFileOut;
            }
            m_PointCloudFileIn = pointCloudFileIn;
        }

        /// <summary>
        /// Sets the trajectory, mount, point cloud, survey file and capture type, but no control
        /// point file and no processing or matching parameters. ReadCPsAndGetStatics and
        /// MatchPoints therefore return errors until the setters are called.
        /// </summary>
        public AdjustToControlProcessor(
                string zebTrajectoryFileIn, MountDetails mountDetails, string pointCloudFileIn, string surveyFile,
                ReferencePointType referencePointType, EnvironmentType environmentType, Action<string> onProgressUpdate)
        {
            m_ZebTrajectoryFileIn = zebTrajectoryFileIn;
            m_MountDetails = mountDetails;
            m_PointCloudFileIn = pointCloudFileIn;

            m_SurveyFileOut = surveyFile;

            ControlPointCaptureType = referencePointType;

            m_EnvironmentType = environmentType;

            m_ProgressUpdate = onProgressUpdate;
        }

        /// <summary>
        /// An empty diagnostics path counts as absent, so CheckForDiagnosticsFile may later search
        /// for the file or extract it.
        /// </summary>
        public void SetImportFiles(string zebTrajectoryFileIn, string controlPointsFileIn, string dotGarvitorFileIn, string diagnosticsFileIn = "")
        {
            m_ZebTrajectoryFileIn = zebTrajectoryFileIn;
            m_ControlPointsFileIn = controlPointsFileIn;
            m_DotGarvitorFileIn = dotGarvitorFileIn;
            m_DiagnosticsFileIn = diagnosticsFileIn;
        }

        public void SetVelocityProcessingInformation(double? velocityThreshold, uint? minimumStaticDurationS, bool removeDuplicates)
        {
            // The flag is set even when the values are null, because null is a valid choice for
            // FindUniqueStatics.
            m_VelocityProcessingParametersSet = true;
            m_VelocityThreshold = velocityThreshold;
            m_MinimumStaticDurationS = minimumStaticDurationS;
            m_RemoveDuplicates = removeDuplicates;
        }

        public void SetMatchingParameters(double? matchThreshold, uint? expectedControlPoints, uint? minimumControlPoints)
        {
            m_MatchingParametersSet = true;
            m_MatchThreshold = matchThreshold;
            m_ExpectedControlPoints = expectedControlPoints;
            // Null keeps the current minimum, which starts at
            // PointMatching.DefaultMinimumControlPoints.
            if (minimumControlPoints.HasValue)
            {
                m_MinimumControlPoints = minimumControlPoints.Value;
            }
        }

        /// <summary>
        /// Swaps X and Y on each loaded reference point object in place. It needs the control point
        /// file read first, and a second call undoes the first.
        /// </summary>
        public void SwapControlPointXY()
        {
            foreach (var point in m_AllReferenceControlPoints)
            {
                var tempX = point.X;
                point.X = point.Y;
                point.Y = tempX;
            }
        }

        /// <summary>
        /// Checks for the required rigid A2C resources.
        /// </summary>
        /// <param name="errorMessage">A message describing any errors encountered.</param>
        /// <returns>true if the required files are present; otherwise false.</returns>
        public bool CheckForRigidA2CResources(out string errorMessage)
        {
            return CheckForRigidA2CResources(out _, out errorMessage);
        }

        /// <summary>
        /// Checks for the required rigid A2C resources.
        /// </summary>
        /// <param name="executablePath">The path to the rigid A2C executable, if it is found.</param>
        /// <param name="errorMessage">A message describing any errors encountered.</param>
        /// <returns>true if the required files are present; otherwise false.</returns>
        public bool CheckForRigidA2CResources(out string executablePath, out string errorMessage)
        {
            executablePath = "";
            errorMessage = "";

            // On success the found location comes back through the ref argument; on failure the
            // path stays empty.
            if (!ExternalFilesAndFolders.CheckForResourceInExecutablesFolder(s_RelativeExecutablePath + s_RigidA2CExe, s_RigidA2CExe, ref executablePath))
            {
                errorMessage = @"Cannot locate Rigid A2C executable.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks for the required non-rigid A2C resources.
        /// </summary>
        /// <param name="errorMessage">A message describing any errors encountered.</param>
        /// <returns>true if the required files are present; otherwise false.</returns>
        public bool CheckForNonRigidA2CResources(out string errorMessage)
        {
            return CheckForNonRigidA2CResources(out _, out _, out errorMessage);
        }

        /// <summary>
        /// Checks for the required non-rigid A2C resources.
        /// </summary>
        /// <param name="executablePath">The path to the non-rigid A2C executable, if it is found.</param>
        /// <param name="slamConfigFiles">The paths of the SLAM config files that are required for non-rigid A2C.</param>
        /// <param name="errorMessage">A message describing any errors encountered.</param>
        /// <returns>true if the required files are present; otherwise false.</returns>
        public bool CheckForNonRigidA2CResources(out string executablePath, out List<string> slamConfigFiles, out string errorMessage)
        {
            // errorMessage is set on every return path, either here on failure or by
            // GetSlamConfigFiles.
            executablePath = "";
            slamConfigFiles = null;

            if (!ExternalFilesAndFolders.CheckForResourceInExecutablesFolder(s_RelativeExecutablePath + s_NrrSlamExe, s_NrrSlamExe, ref executablePath))
            {
                errorMessage = @"Cannot locate Non-Rigid A2C executable.";
                return false;
            }

            if (!GetSlamConfigFiles(out slamConfigFiles, out errorMessage))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the config list in the order it reaches --params: the base config for the scanner
        /// family, then the Revo RT override for Revo_MS and Revo_RT, then the environment override
        /// when one exists. The list is created before any check, so on failure the caller still
        /// gets the entries found so far.
        /// </summary>
        public bool GetSlamConfigFiles(out List<string> configFiles, out string errorMessage)
        {
            configFiles = new List<string>();

            if (!GetBaseSlamConfigFile(out var baseSlamConfigFilePath, out errorMessage))
            {
                return false;
            }

            configFiles.Add(baseSlamConfigFilePath);

            if (m_MountDetails.IsRevoType)
            {
                if (m_MountDetails.ScannerType == ScannerType.Revo_MS || m_MountDetails.ScannerType == ScannerType.Revo_RT)
                {
                    if (!GetSlamConfigFile(s_SlamConfigDirectory, s_RevoRtSlamConfigFile, out var revoRtSlamConfigFilePath, out errorMessage))
                    {
                        return false;
                    }

                    configFiles.Add(revoRtSlamConfigFilePath);
                }
            }

            // An Unknown environment adds no override and reports nothing.
            if (m_EnvironmentType != EnvironmentType.Unknown)
            {
                if (!GetEnvironmentOverrideSlamConfigFile(out var environmentOverrideSlamConfigFilePath, out errorMessage))
                {
                    return false;
                }

                // An empty path means this scanner family has no file for the environment, such as
                // Revo with UAV or Vehicle; this is not an error.
                if (!string.IsNullOrEmpty(environmentOverrideSlamConfigFilePath))
                {
                    configFiles.Add(environmentOverrideSlamConfigFilePath);
                }
            }

            return true;
        }

        /// <summary>
        /// Horizon is tested before IsRevoType and Orbis after it. For a type that matches none of
        /// the three, the name stays empty and the lookup is made with the directory alone.
        /// </summary>
        private bool GetBaseSlamConfigFile(out string baseSlamConfigFilePath, out string errorMessage)
        {
            var baseSlamConfigFileName = string.Empty;
            if (m_MountDetails.ScannerType == ScannerType.Horizon)
            {
                baseSlamConfigFileName = s_HorizonConfigFile;
            }
            else if (m_MountDetails.IsRevoType)
            {
                baseSlamConfigFileName = s_RevoSlamConfigFile;
            }
            else if (m_MountDetails.ScannerType == ScannerType.Orbis)
            {
                baseSlamConfigFileName = s_OrbisSlamConfigFile;
            }

            return GetSlamConfigFile(s_SlamConfigDirectory, baseSlamConfigFileName, out baseSlamConfigFilePath, out errorMessage);
        }

        private bool GetEnvironmentOverrideSlamConfigFile(out string environmentOverrideSlamConfigFilePath, out string errorMessage)
        {
            environmentOverrideSlamConfigFilePath = string.Empty;
            errorMessage = string.Empty;
            var environmentOverrideSlamConfigFileName = string.Empty;

            if (m_MountDetails.ScannerType == ScannerType.Horizon)
            {
                if (m_EnvironmentType == EnvironmentType.Confined)
                {
                    environmentOverrideSlamConfigFileName = s_HorizonConfinedOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Forest)
                {
                    environmentOverrideSlamConfigFileName = s_HorizonForestOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Indoor)
                {
                    environmentOverrideSlamConfigFileName = s_HorizonIndoorOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Open)
                {
                    environmentOverrideSlamConfigFileName = s_HorizonOpenOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Tunnel)
                {
                    environmentOverrideSlamConfigFileName = s_HorizonTunnelOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.UAV)
                {
                    environmentOverrideSlamConfigFileName = s_HorizonUAVOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Vehicle)
                {
                    environmentOverrideSlamConfigFileName = s_HorizonVehicleOverrideConfigFile;
                }
            }
            else if (m_MountDetails.IsRevoType)
            {
                if (m_EnvironmentType == EnvironmentType.Confined)
                {
                    environmentOverrideSlamConfigFileName = s_RevoConfinedOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Forest)
                {
                    environmentOverrideSlamConfigFileName = s_RevoForestOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Indoor)
                {
                    environmentOverrideSlamConfigFileName = s_RevoIndoorOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Open)
                {
                    environmentOverrideSlamConfigFileName = s_RevoOpenOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Tunnel)
                {
                    environmentOverrideSlamConfigFileName = s_RevoTunnelOverrideConfigFile;
                }
            }
            else if (m_MountDetails.ScannerType == ScannerType.Orbis)
            {
                if (m_EnvironmentType == EnvironmentType.Confined)
                {
                    environmentOverrideSlamConfigFileName = s_OrbisConfinedOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Forest)
                {
                    environmentOverrideSlamConfigFileName = s_OrbisForestOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Indoor)
                {
                    environmentOverrideSlamConfigFileName = s_OrbisIndoorOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Open)
                {
                    environmentOverrideSlamConfigFileName = s_OrbisOpenOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Tunnel)
                {
                    environmentOverrideSlamConfigFileName = s_OrbisTunnelOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.UAV)
                {
                    environmentOverrideSlamConfigFileName = s_OrbisUAVOverrideConfigFile;
                }
                else if (m_EnvironmentType == EnvironmentType.Vehicle)
                {
                    environmentOverrideSlamConfigFileName = s_OrbisVehicleOverrideConfigFile;
                }
            }

            // No mapping for this scanner and environment pair is reported through progress and
            // still counts as success, with an empty path.
            if (string.IsNullOrEmpty(environmentOverrideSlamConfigFileName))
            {
                m_ProgressUpdate?.Invoke($"There is no {m_EnvironmentType} override file for {m_MountDetails.ScannerType} scanners, so none will be used.");
                return true;
            }

            // Override files are looked up under slam-config/reprocessing, not under slam-config.
            return GetSlamConfigFile(s_SlamReprocessingConfigDirectory, environmentOverrideSlamConfigFileName, out environmentOverrideSlamConfigFilePath, out errorMessage);
        }

        private bool GetSlamConfigFile(string slamConfigFileDirectory, string slamConfigFileName, out string slamConfigFilePath, out string errorMessage)
        {
            slamConfigFilePath = string.Empty;
            errorMessage = string.Empty;
            // The error text names the scanner type along with the file, so a missing environment
            // override can be told apart from a missing base config.
            if (!ExternalFilesAndFolders.CheckForResourceInExecutablesFolder(s_RelativeExecutablePath + slamConfigFileDirectory + slamConfigFileName, slamConfigFileDirectory + slamConfigFileName, ref slamConfigFilePath))
            {
                errorMessage = $"Cannot locate {m_MountDetails.ScannerType} calibration parameters file {slamConfigFileName}.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// First survey stage. It loads the control points, finds the trajectory statics and, if
        /// point user events are present in the diagnostics, replaces the statics with one per
        /// event. Scanner offsets are not applied here.
        /// </summary>
        public bool ReadCPsAndGetStatics(out string errorMessage)
        {
            if (!m_VelocityProcessingParametersSet)
            {
                errorMessage = @"The parameters required for processing the trajectory have not been set.";
                return false;
            }

            // Cleared first so that an early return cannot leave best matches from an earlier pass
            // in place.
            FinalMatches = null;

            // Get .gs-control file
            m_ProgressUpdate?.Invoke("Reading reference control points...");
            if (!GetControlPointsFromControlPointsFile(out errorMessage))
            {
                return false;
            }

            // FindUniqueStatics fills the trajectory points, their velocities and the stationary
            // statics in one call; the user-event branch below can replace those statics.
            m_ProgressUpdate?.Invoke("Examining trajectory data...");

            // Build the list of reference points in the trajectory

            if (!TrajectoryMaths.FindUniqueStatics(m_ZebTrajectoryFileIn, m_VelocityThreshold, m_MinimumStaticDurationS, m_RemoveDuplicates,
                    out m_TrajectoryPoints, out m_Velocities, out m_AllComparisonStaticsBeforeLeverArms, out errorMessage))
            {
                return false;
            }

            // Must run before the user-event check, because it may fill m_DiagnosticsFileIn from a
            // file it finds or extracts.
            CheckForDiagnosticsFile();

            // Remove reference points where user events are present

            if (!string.IsNullOrEmpty(m_DiagnosticsFileIn))
            {
                // Find user events on the trajectory
                if (!UserEventUtilities.GetUserEventsOnTrajectory(DiagnosticsUserEvent.UserEventType.Point, m_DiagnosticsFileIn, m_ZebTrajectoryFileIn, out var userEvents, out errorMessage))
                {
                    return false;
                }

                // With no point events, the stationary periods are kept and the capture type stays
                // at marker file.
                if (userEvents == null || userEvents.Count == 0)
                {
                    m_ProgressUpdate?.Invoke("No reference user events present in the scan, reverting to searching trajectory for stationary periods...");
                    m_ProgressUpdate?.Invoke($"{m_AllComparisonStaticsBeforeLeverArms.Count} stationary points were found in the trajectory.");
                    return true;
                }

                // Reference user events on the trajectory, constrained by velocity etc to define the comparison statics

                ControlPointCaptureType = ReferencePointType.SlamReferencePoints;

                // From here the stationary periods are thrown away and only user events become
                // statics.
                m_AllComparisonStaticsBeforeLeverArms = new List<StaticPoint>();

                // Velocity as a piecewise-linear function of time, built from the trajectory time
                // stamps and the per-point velocities.
                LinearScalarInterpolant velocityInterpolator = new LinearScalarInterpolant(m_TrajectoryPoints.Select(x => x.TimeStamp).ToList(), m_Velocities.ToList());

                // The search index carries over from one event to the next. Interpolate updates it
                // by ref, and each static records it as both its start and end index.
                var minimumStaticIndex = 0;

                foreach (var userEvent in userEvents)
                {
                    // A failed interpolation for any single event aborts the whole read, returning
                    // the interpolant's message.
                    if (!velocityInterpolator.Interpolate(userEvent.Time, ref minimumStaticIndex, out var velocityAtUserEvent, out errorMessage, false))
                    {
                        return false;
                    }
                    m_AllComparisonStaticsBeforeLeverArms.Add(new StaticPoint(userEvent.Position.X, userEvent.Position.Y, userEvent.Position.Z, userEvent.Roll, userEvent.Pitch, userEvent.Heading, userEvent.Time, velocityAtUserEvent, minimumStaticIndex, minimumStaticIndex));
                }

                m_ProgressUpdate?.Invoke($"{m_AllComparisonStaticsBeforeLeverArms.Count} reference points user events were found.");
            }
            else
            {
                m_ProgressUpdate?.Invoke($"{m_AllComparisonStaticsBeforeLeverArms.Count} stationary points were found in the trajectory.");
            }

            return true;
        }

        /// <summary>
        /// Tries to find a diagnostics file in steps. It stops when the scanner type has no user
        /// events, keeps a path already given, and needs a .garvitor path. It then looks for the
        /// file next to that path, and otherwise extracts it there. Every failure just leaves the
        /// path empty, and the caller then falls back to stationary periods.
        /// </summary>
        private void CheckForDiagnosticsFile()
        {
            // An Undefined scanner type is not ruled out, so the search still runs for it.
            if (m_MountDetails.ScannerType != ScannerType.Undefined && ScannerTypeUtilities.HasUserEvents(m_MountDetails.ScannerType) == false)
            {
                // No user events present - no point trying to find diagnostics data
                return;
            }

            // Diagnostics file already exists
            if (!string.IsNullOrEmpty(m_DiagnosticsFileIn))
            {
                return;
            }

            // No .garvitor to work from
            if (string.IsNullOrEmpty(m_DotGarvitorFileIn))
            {
                return;
            }

            // Perhaps the diagnostics file is already there...
            try
            {
                var existingFiles = Directory.GetFiles(Path.GetDirectoryName((m_DotGarvitorFileIn)), DiagnosticsFile.DefaultName);
                // Exactly one match is required. Any exception from the folder lookup is
                // swallowed, and the code goes on to extraction.
                if (existingFiles.Length == 1)
                {
                    m_DiagnosticsFileIn = existingFiles[0];
                    m_ProgressUpdate?.Invoke("Diagnostics file found.");
                    return;
                }
            }
            catch
            {
                // Do nothing, will extract if necessary...
            }

            // ... otherwise extract it from .garvitor
            var dotGarviTorArchiveHandler = ArchiveHandler.CreateArchiveCaller(out var archiveSoftwareTempFolder);
            // With no archive handler available, the method gives up quietly and no diagnostics
            // are used.
            if (dotGarviTorArchiveHandler == null)
            {
                return;
            }

            var diagnosticsFilePath = Path.Combine(Path.GetDirectoryName(m_DotGarvitorFileIn), DiagnosticsFile.DefaultName);

            // The file is extracted into the .garvitor's own folder, so a later call finds it
            // through the folder search above instead of extracting again.
            if (!dotGarviTorArchiveHandler.ExtractDiagnosticsFile(m_DotGarvitorFileIn, diagnosticsFilePath, out var diagnosticsExists, out var errorMessage))
            {
                return;
            }

            if (diagnosticsExists)
            {
                m_DiagnosticsFileIn = diagnosticsFilePath;
                m_ProgressUpdate?.Invoke("Diagnostics file extracted from .garvitor file.");
            }
            else
            {
                m_ProgressUpdate?.Invoke("No diagnostics file available.");
            }
        }

        private bool ApplyScannerOffsets(out string errorMessage)
        {
            return ApplyScannerOffsets(m_MountDetails, out errorMessage);
        }

        /// <summary>
        /// Replaces m_AllComparisonStatics with the offset version of the statics before lever
        /// arms. A caller can rerun it with other mount details without re-reading the trajectory.
        /// </summary>
        public bool ApplyScannerOffsets(MountDetails mountDetails, out string errorMessage)
        {
            return TrajectoryMaths.ApplyScannerOffsets(mountDetails, m_AllComparisonStaticsBeforeLeverArms, out m_AllComparisonStatics, out errorMessage);
        }

        private bool MatchPoints(out string errorMessage)
        {
            // Null index lists make AdjustIndices return the matcher's indices unchanged, because
            // the full lists are being matched.
            return MatchPoints(m_AllReferenceControlPoints, m_AllComparisonStatics.Select(x => x.XYZ).ToList(), null, null, out errorMessage);
        }

        /// <summary>
        /// The optional index lists map each position in the lists being matched back to an index
        /// in the full lists. This lets a caller match a subset and still get indices into
        /// AllReferenceControlPoints and AllComparisonStatics.
        /// </summary>
        public bool MatchPoints(IList<GeoXYZDataPoint> referencePointsToMatch, IList<GeoXYZDataPoint> comparisonPointsToMatch, IList<int> referencePointIndicesBeforeMatch, IList<int> comparisonPointIndicesBeforeMatch, out string errorMessage)
        {
            FinalMatches = null;

            if (!m_MatchingParametersSet)
            {
                errorMessage = @"The parameters required for matching have not been set.";
                return false;
            }

            m_ProgressUpdate?.Invoke("Starting control point matching...");

            // Only the comparison count is checked here; the reference count was checked when the
            // control point file was read.
            if (comparisonPointsToMatch.Count < m_MinimumControlPoints)
            {
                errorMessage = "Too few control points identified in trajectory - cannot process.";
                return false;
            }

            m_ProgressUpdate?.Invoke("Matching control points...");

            IList<int> matchedReferenceIndices = null;
            IList<int> matchedComparisonIndices = null;
            IList<int> firstMatchingReferenceIndices = null;
            IList<int> firstMatchingComparisonIndices = null;

            // A null match threshold uses PointMatching with the distance type; any value uses
            // ControlPointMatching with that threshold.
            if (m_MatchThreshold == null)
            {
                if (!new PointMatching(referencePointsToMatch, comparisonPointsToMatch, m_MinimumControlPoints,
                    m_ExpectedControlPoints, m_DistanceType)
                        .MatchPoints(out m_MatchedReferenceControlPoints, out m_MatchedComparisonControlPoints,
                            out m_FirstMatchingCountReferenceControlPoints, out m_FirstMatchingCountComparisonControlPoints,
                            out matchedReferenceIndices, out matchedComparisonIndices, out firstMatchingReferenceIndices,
                            out firstMatchingComparisonIndices, out errorMessage))
                {
                    return false;
                }
            }
            else
            {
                ControlPointMatching controlPointMatching = new ControlPointMatching(referencePointsToMatch, comparisonPointsToMatch, 
                    m_MinimumControlPoints, (double)m_MatchThreshold, m_ExpectedControlPoints);

                // The token comes from a local source that nothing here cancels.
                CancellationTokenSource ts = new CancellationTokenSource();
                CancellationToken ct = ts.Token;
                if (!controlPointMatching.MatchPoints(ct, out m_MatchedReferenceControlPoints, out m_MatchedComparisonControlPoints,
                        out m_FirstMatchingCountReferenceControlPoints, out m_FirstMatchingCountComparisonControlPoints, 
                        out matchedReferenceIndices, out matchedComparisonIndices, out firstMatchingReferenceIndices,
                        out firstMatchingComparisonIndices, out errorMessage))
                {
                    return false;
                }
            }

            // For example, with input indices [4, 7, 9] and matcher output [0, 2], the stored
            // indices become [4, 9].
            m_MatchedReferenceControlPointIndices = AdjustIndices(referencePointIndicesBeforeMatch, matchedReferenceIndices);
            m_MatchedComparisonControlPointIndices = AdjustIndices(comparisonPointIndicesBeforeMatch, matchedComparisonIndices);
            m_FirstMatchingCountReferenceControlPointIndices = AdjustIndices(referencePointIndicesBeforeMatch, firstMatchingReferenceIndices);
            m_FirstMatchingCountComparisonControlPointIndices = AdjustIndices(comparisonPointIndicesBeforeMatch, firstMatchingComparisonIndices);

            m_ProgressUpdate?.Invoke($"{m_MatchedComparisonControlPointIndices.Count} control points were matched.");

            return true;
        }

        /// <summary>
        /// Composes two index maps: each output index picks an entry of the input index list. A
        /// null output gives null, and a null input returns the output unchanged. More outputs than
        /// inputs throws.
        /// </summary>
        private IList<int> AdjustIndices(IList<int> indicesOfInput, IList<int> indicesOfOutput)
        {
            if (indicesOfOutput == null)
            {
                return null;
            }
            if (indicesOfInput == null)
            {
                return indicesOfOutput;
            }
            if (indicesOfOutput.Count > indicesOfInput.Count)
            {
                throw new ArgumentException("Cannot adjust indices for more outputs than inputs.");
            }

            List<int> adjustedIndices = new List<int>(indicesOfOutput.Count);
            foreach (var index in indicesOfOutput)
            {
                adjustedIndices.Add(indicesOfInput.ElementAt(index));
            }

            return adjustedIndices;
        }

        /// <summary>
        /// Accepts matches made elsewhere. The first matching count lists are left untouched, so
        /// GetBestMatches still uses whatever the last MatchPoints call produced.
        /// </summary>
        public void SetMatchedPoints(IList<GeoXYZDataPoint> matchedReferencePoints, IList<GeoXYZDataPoint> matchedComparisonPoints, IList<int> matchedReferencePointIndices, IList<int> matchedComparisonPointIndices)
        {
            m_MatchedReferenceControlPoints = matchedReferencePoints;
            m_MatchedComparisonControlPoints = matchedComparisonPoints;
            m_MatchedReferenceControlPointIndices = matchedReferencePointIndices;
            m_MatchedComparisonControlPointIndices = matchedComparisonPointIndices;
        }

        public bool AlignControlPoints(out string errorMessage)
        {
            FinalMatches = null;

            // A property cannot be passed by ref, so the value goes through a local and is written
            // back only when alignment succeeds.
            var alignedPoints = AlignedAllComparisonPoints;
            if (!ControlPointAligner.AlignControlPoints(AllComparisonStatics, m_MatchedReferenceControlPoints,
                    m_MatchedComparisonControlPoints, m_FirstMatchingCountComparisonControlPoints,
                    ref alignedPoints, ref m_AlignedMatchingCountComparisonPoints, out errorMessage, false))
            {
                return false;
            }

            AlignedAllComparisonPoints = alignedPoints;

            return true;
        }

        /// <summary>
        /// Same as AlignControlPoints, but the aligner reports through icpFailed whether it fell
        /// back to the coarse alignment instead of failing.
        /// </summary>
        public bool AlignControlPointsAllowingCoarseOnly(out bool icpFailed, out string errorMessage)
        {
            FinalMatches = null;

            var alignedPoints = AlignedAllComparisonPoints;
            if (!ControlPointAligner.AlignControlPointsAllowingCoarseOnly(AllComparisonStatics, m_MatchedReferenceControlPoints,
                    m_MatchedComparisonControlPoints, m_FirstMatchingCountComparisonControlPoints,
                    ref alignedPoints, ref m_AlignedMatchingCountComparisonPoints, out icpFailed, out errorMessage))
            {
                return false;
            }

            AlignedAllComparisonPoints = alignedPoints;

            return true;
        }

        /// <summary>
        /// After alignment, pairs each aligned first-matching comparison point with its nearest
        /// first-matching reference point. It then keeps one pair per reference index, the one with
        /// the shortest separation. Requires an expected count; ProduceSurveyFile calls it only
        /// when one is set.
        /// </summary>
        public bool GetBestMatches(out string errorMessage)
        {
            errorMessage = "";

            if (m_MatchedReferenceControlPoints == null)
            {
                errorMessage = "No matched reference control points.";
                return false;
            }

            // When at least as many points matched as were expected, FinalMatches is left as it is
            // (null after the Align methods), so WriteSurveyFile uses the plain matched lists.
            if (m_ExpectedControlPoints.Value <= m_MatchedReferenceControlPoints.Count)
            {
                return true;
            }

            var controlPointCount = m_FirstMatchingCountReferenceControlPoints.Count();

            if (m_FirstMatchingCountReferenceControlPoints.IsNullOrEmpty() || m_AlignedMatchingCountComparisonPoints.IsNullOrEmpty()
                    || m_FirstMatchingCountReferenceControlPointIndices.IsNullOrEmpty() || m_FirstMatchingCountComparisonControlPointIndices.IsNullOrEmpty())
            {
                errorMessage = "Missing data in best match attempt.";
                return false;
            }

            // All four lists must have the same length, because the loops below index them with
            // the same bounds.
            if (m_AlignedMatchingCountComparisonPoints.Count != controlPointCount
                    || m_FirstMatchingCountReferenceControlPointIndices.Count != controlPointCount || m_FirstMatchingCountComparisonControlPointIndices.Count != controlPointCount)
            {
                errorMessage = "Mismatch in data set size for best match attempt.";
                return false;
            }

            // Consider alignedComparisonControlPoints; find closest match in firstMatchingReferenceControlPoints.

            List<PointMatchDistance> pointMatchDistances = new List<PointMatchDistance>();

            // Brute-force nearest neighbour, count × count distance checks. The strict comparison
            // means a tie keeps the lower reference index.
            for (int thisComparisonIndex = 0; thisComparisonIndex < controlPointCount; thisComparisonIndex++)
            {
                GeoXYZDataPoint thisAlignedComparisonControlPoint = m_AlignedMatchingCountComparisonPoints[thisComparisonIndex];
                double closestDistance = Double.MaxValue;
                int closestReferenceIndex = -1;
                for (int thisReferenceIndex = 0; thisReferenceIndex < controlPointCount; thisReferenceIndex++)
                {
                    var thisDistance = thisAlignedComparisonControlPoint.DistanceFrom(m_FirstMatchingCountReferenceControlPoints[thisReferenceIndex]);
                    if (thisDistance < closestDistance)
                    {
                        closestDistance = thisDistance;
                        closestReferenceIndex = thisReferenceIndex;
                    }
                }
                // Both local indices are mapped to full-list indices before the pair is stored.
                pointMatchDistances.Add(new PointMatchDistance(m_FirstMatchingCountReferenceControlPointIndices[closestReferenceIndex], m_FirstMatchingCountComparisonControlPointIndices[thisComparisonIndex], closestDistance));
            }

            // Reduce to one match per adjacent point - taking shortest match.
            FinalMatches = new List<PointMatchDistance>();
            // Example: comparisons 2 and 5 are both nearest to reference 3, at 0.05 and 0.02.
            // Comparison 2's pair is added first, then replaced by comparison 5's shorter one. An
            // equal distance keeps the earlier pair.
            for (int thisPointIndex = 0; thisPointIndex < pointMatchDistances.Count(); thisPointIndex++)
            {
                var thisReferenceIndex = pointMatchDistances[thisPointIndex].ReferenceIndex;
                IEnumerable<PointMatchDistance> duplicateMatches = FinalMatches.Where(x => x.ReferenceIndex == thisReferenceIndex);

                if (!duplicateMatches.IsNullOrEmpty())
                {
                    if (pointMatchDistances[thisPointIndex].Distance < duplicateMatches.First().Distance)
                    {
                        FinalMatches.Remove(duplicateMatches.First());
                        FinalMatches.Add(pointMatchDistances[thisPointIndex]);
                    }
                }
                else
                {
                    FinalMatches.Add(pointMatchDistances[thisPointIndex]);
                }
            }

            return true;
        }

        /// <summary>
        /// The complete survey pipeline. It validates the scanner type and output path, reads and
        /// offsets the statics, and matches them. When an expected count is set, it aligns, selects
        /// best matches and trims them, then writes. Any failing stage stops the run with its
        /// message.
        /// </summary>
        public bool ProduceSurveyFile(out string errorMessage)
        {
            errorMessage = "";

            // A value cast into ScannerType that is not one of its named members is rejected
            // before any file work.
            if (!Enum.IsDefined(typeof(ScannerType), m_MountDetails.ScannerType))
            {
                errorMessage = "Unrecognised scanner type.";
                return false;
            }

            if (!FileUtilities.ValidateFilePath(m_SurveyFileOut, "survey", ref errorMessage))
            {
                return false;
            }

            if (!ReadCPsAndGetStatics(out errorMessage))
            {
                return false;
            }

            if (!ApplyScannerOffsets(out errorMessage))
            {
                return false;
            }

            if (!MatchPoints(out errorMessage))
            {
                return false;
            }

            if (m_ExpectedControlPoints != null)
            {
                if (!AlignControlPoints(out errorMessage))
                {
                    return false;
                }

                if (!GetBestMatches(out errorMessage))
                {
                    return false;
                }

                // For example, with a maximum of 0.1, matches at 0.03 and 0.12 shrink to the 0.03
                // one only.
                if (m_MaxFinalSeparation != null && FinalMatches != null)
                {
                    FinalMatches = FinalMatches.Where(x => x.Distance <= (double)m_MaxFinalSeparation).ToList();
                }
            }

            return WriteSurveyFile(m_SurveyFileOut, m_MountDetails, out errorMessage);
        }

        /// <summary>
        /// Chooses the pairs to write: FinalMatches when an expected count and best matches exist,
        /// else the matched index lists. It then looks up each pair's control point name by
        /// reference index and its static time by comparison index.
        /// </summary>
        public bool WriteSurveyFile(string surveyFilePath, MountDetails mountDetails, out string errorMessage)
        {
            // Copies of the lists, so the replacement below does not touch the stored matches.
            var indexesInComparisonSet = new List<int>(MatchedComparisonControlPointIndices);
            var indexesInReferenceSet = new List<int>(MatchedReferenceControlPointIndices);
            var controlPointLocations = new List<GeoXYZDataPoint>(MatchedReferenceControlPoints);

            if (m_ExpectedControlPoints != null && FinalMatches != null)
            {
                indexesInReferenceSet = FinalMatches.Select(x => x.ReferenceIndex).ToList();
                indexesInComparisonSet = FinalMatches.Select(x => x.ComparisonIndex).ToList();
                controlPointLocations = FinalMatches.Select(x => AllReferenceControlPoints[x.ReferenceIndex]).ToList();
            }

            // Names, locations and times line up by position, so entry i of each list describes
            // the same control point.
            var staticTimes = indexesInComparisonSet.Select(x => AllComparisonStatics[x].Time).ToList();
            var controlPointNames = indexesInReferenceSet.Select(x => ControlPointNames[x]).ToList();

            return WriteSurveyFile(surveyFilePath, controlPointNames, controlPointLocations, staticTimes, mountDetails, out errorMessage);
        }

        /// <summary>
        /// Names and positions are taken from the same entries of the file in the same order, so
        /// index i refers to one control point in both lists.
        /// </summary>
        private bool GetControlPointsFromControlPointsFile(out string errorMessage)
        {
            var controlPointFile = new ControlPointFile(m_ControlPointsFileIn);

            if (!controlPointFile.Read(out errorMessage))
            {
                return false;
            }

            m_AllReferenceControlPoints = controlPointFile.FileContents.ControlPoints.Select(x => x.Position).ToList();
            m_ControlPointNames = controlPointFile.FileContents.ControlPoints.Select(x => x.Name).ToList();

            // This check is the only place the reference count is tested against the minimum.
            if (m_AllReferenceControlPoints == null || m_AllReferenceControlPoints.Count < m_MinimumControlPoints)
            {
                errorMessage = @"Too few control points in the control point file - cannot process.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adjusts the data for the scanner family before writing. Horizon and Orbis keep the
        /// locations and get a tilted scanner offset. Revo types keep no offset but have each
        /// control point's Z raised by the lens height. Any other type fails.
        /// </summary>
        public bool WriteSurveyFile(string surveyFilePath, IList<string> controlPointNames, IList<GeoXYZDataPoint> controlPointLocations, IList<double> timesOfControlPoints,
                MountDetails mountDetails, out string errorMessage)
        {
            errorMessage = "";

            var finalControlPointLocations = controlPointLocations;
            GeoXYZDataPoint scannerOffset = null;

            switch (mountDetails.ScannerType)
            {
                case ScannerType.Orbis:
                case ScannerType.Horizon:
                    // The offset comes from the mount details and is rotated by the tilt matrix;
                    // the result is passed as the survey file's scanner offset.
                    var trajectoryOffset = TrajectoryMaths.GetHorizonOrbisOffset(mountDetails);
                    scannerOffset = s_ScannerTiltTransformMatrix * trajectoryOffset;
                    break;
                case ScannerType.Revo_SS:
                case ScannerType.Revo_MS:
                    // ToList copies only the list; the Z raise lands on the point objects
                    // themselves, which the caller's list also holds.
                    finalControlPointLocations.ToList().ForEach(x => x.Z += s_RevoNoCameraZOffset);
                    break;
                case ScannerType.Revo_SS_camera:
                case ScannerType.Revo_RT:
                    finalControlPointLocations.ToList().ForEach(x => x.Z += s_RevoWithCameraZOffset);
                    break;
                // Undefined and any other types are rejected here, even though the overall scanner
                // type check passed.
                default:
                    errorMessage = "Unknown scanner type.";
                    return false;
            }

            return SurveyFile.WriteSurveyFile(surveyFilePath, controlPointNames, finalControlPointLocations, 
                    timesOfControlPoints, scannerOffset, out errorMessage);
        }

        /// <summary>
        /// Reports one progress line per control point, naming its matched static and their
        /// separation. Pairs from the alignment set are marked as used to align. It prints nothing
        /// without a callback or control point names.
        /// </summary>
        public void WriteMatchStatistics()
        {
            if (m_ProgressUpdate == null || ControlPointNames.IsNullOrEmpty())
            {
                return;
            }

            // With neither best matches nor an alignment available, it aligns once here; a failure
            // ends the report silently.
            if (FinalMatches == null && AlignedAllComparisonPoints == null)
            {
                if (!AlignControlPoints(out _))
                {
                    return;
                }

                if (AlignedAllComparisonPoints == null)
                {
                    return;
                }
            }

            var controlPointCount = ControlPointNames.Count;
            // Names are right-aligned to the longest name, with at least 10 characters. For
            // example, a 17-character longest name gives padding 17, so "CP1" gets 14 leading
            // spaces.
            var maxInputStaticNameLength = ControlPointNames.OrderByDescending(s => s.Length).First().Length;
            const int minimumPadding = 10;
            const string matchToString = " matched to ";
            const string staticNumberFormat = "Static {0} ";
            const int staticNumberWidth = 13;
            var padding = minimumPadding;
            const string distanceFormat = "Separation {0:0.000} ";
            const string usedString = "(Used to align)";

            if (padding < maxInputStaticNameLength)
            {
                padding = maxInputStaticNameLength;
            }

            for (var staticIndex = 0; staticIndex < controlPointCount; ++staticIndex)
            {
                var referencePointName = ControlPointNames[staticIndex].PadLeft(padding);
                var matchingComparisonPointIndex = -1;
                double separation = 0;

                if (FinalMatches != null)
                {
                    // With best matches, the pair for this reference index comes from
                    // FinalMatches; the separation is the one measured in GetBestMatches.
                    var matchPair = FinalMatches.Where(x => x.ReferenceIndex == staticIndex).FirstOrDefault();
                    if (matchPair != null)
                    {
                        matchingComparisonPointIndex = matchPair.ComparisonIndex;
                        separation = matchPair.Distance;
                    }
                }
                else if (AlignedAllComparisonPoints != null && MatchedReferenceControlPointIndices.Contains(staticIndex))
                {
                    var indexInMatchArray = MatchedReferenceControlPointIndices.IndexOf(staticIndex);
                    matchingComparisonPointIndex = MatchedComparisonControlPointIndices[indexInMatchArray];
                    separation = AllReferenceControlPoints[staticIndex].DistanceFrom(AlignedAllComparisonPoints[matchingComparisonPointIndex]);
                }

                if (matchingComparisonPointIndex >= 0)
                {
                    var staticUsed = MatchedComparisonControlPointIndices.Contains(matchingComparisonPointIndex) ? $"  {usedString}" : "";
                    // Static numbers are shown 1-based, e.g. "CP1 matched to Static 4
                    // Separation 0.012". The static text is padded to 13 characters so the
                    // separations line up.
                    m_ProgressUpdate(referencePointName + matchToString
                            + string.Format(staticNumberFormat, matchingComparisonPointIndex + 1).PadRight(staticNumberWidth)
                            + string.Format(distanceFormat, separation) + staticUsed);
                }
                else
                {
                    m_ProgressUpdate(referencePointName + " No match");
                }
            }
        }

        /// <summary>
        /// Runs the rigid executable on the trajectory and survey file, with the point cloud when
        /// one is set, writing into outputFolder. It then renames that run's error report so a
        /// later non-rigid run does not overwrite it.
        /// </summary>
        public bool RunRigidAdjustToControl(string outputFolder, out string errorFilePath, out string errorMessage)
        {
            errorFilePath = "";
            errorMessage = "";

            if (!CheckForRigidA2CResources(out var adjustToControlExePath, out errorMessage))
            {
                return false;
            }

            // The point cloud is optional; it is checked for reading only when a path is set.
            if (!string.IsNullOrEmpty(m_PointCloudFileIn) && !FileUtilities.ValidateFileForReading(m_PointCloudFileIn, @"point cloud", out errorMessage))
            {
                return false;
            }
            Directory.CreateDirectory(outputFolder);

            var pointCloudParameter = string.IsNullOrEmpty(m_PointCloudFileIn) ? "" : $" --pointcloud {m_PointCloudFileIn.SurroundWithQuotes()}";

            m_ProgressUpdate?.Invoke("Running rigid adjust to control...");
            var processArguments = $"--traj {m_ZebTrajectoryFileIn.SurroundWithQuotes()} --survey {m_SurveyFileOut.SurroundWithQuotes()}{pointCloudParameter} --output {outputFolder.SurroundWithQuotes()}";
            // A zero exit code on failure gets the message without a code.
            if (!RunProcess.CreateAndRunProcess(adjustToControlExePath, processArguments, ReportProcessProgress, null, out var exitCode))
            {
                errorMessage = exitCode != 0 ? $"Error trying to run rigid adjust to control (exit code = {exitCode})." : "Error trying to run rigid adjust to control.";
                return false;
            }

            return RenameErrorFile(s_RigidErrorFile, outputFolder, out errorFilePath, out errorMessage);
        }

        /// <summary>
        /// Runs the non-rigid executable on the .garvitor's folder with the full ordered YAML list.
        /// It then uses the rigid executable to produce an error report from the aligned trajectory
        /// left behind.
        /// </summary>
        public bool RunNonRigidAdjustToControl(string dotGarvitorFilepath, string horizonCalibrationFilepath, string parameterOverrideFile, string globalStateFilepath, string outputFolder, 
            string licenceFolder, out string errorFilePath, out string errorMessage)
        {
            errorFilePath = "";
            errorMessage = "";

            if (!GetYamlParameterFiles(horizonCalibrationFilepath, parameterOverrideFile, globalStateFilepath, out var adjustToControlExePath, out var yamlFileList, out errorMessage))
            {
                return false;
            }

            // The executable gets the folder and the file name as separate arguments (--in and
            // --dgs).
            var directory = Path.GetDirectoryName(dotGarvitorFilepath);
            var dgsFileName = Path.GetFileName(dotGarvitorFilepath);
            var licenseLocationParameter = string.IsNullOrEmpty(licenceFolder) ? "" : " --licensing_dir " + licenceFolder.SurroundWithQuotes();
            // --licensing_dir is added only when a licence folder is given, and --disable_ply is
            // always passed.
            var processArguments = $"--in {directory.SurroundWithQuotes()} --out {outputFolder.SurroundWithQuotes()}{licenseLocationParameter}" +
                    $" --dgs {dgsFileName.SurroundWithQuotes()} --params {string.Join(" ", yamlFileList.Select(x => x.SurroundWithQuotes()))} --disable_ply";

            Directory.CreateDirectory(outputFolder);

            m_ProgressUpdate?.Invoke("Running non-rigid adjust to control...");
            if (!RunProcess.CreateAndRunProcess(adjustToControlExePath, processArguments, ReportProcessProgress, null, out var exitCode))
            {
                errorMessage = exitCode != 0 ? $"Error trying to run non-rigid adjust to control (exit code = {exitCode})." : "Error trying to run non-rigid adjust to control.";
                return false;
            }

            // The survey error file comes from a second run of the rigid executable, not from the
            // non-rigid run itself.
            return CreateSurveyErrorFileForNonRigid(outputFolder, out errorFilePath, out errorMessage);
        }

        /// <summary>
        /// Appends to the SLAM config list in order: the calibration file (Horizon and Orbis only),
        /// the caller's override file, then a generated YAML naming the global state and survey
        /// file. Empty paths are skipped.
        /// </summary>
        private bool GetYamlParameterFiles(string horizonCalibrationFilepath, string parameterOverrideFile, string globalStateFilepath, out string executablePath, out List<string> yamlFileList, out string errorMessage)
        {
            if (!CheckForNonRigidA2CResources(out executablePath, out yamlFileList, out errorMessage))
            {
                return false;
            }

            if (m_MountDetails.ScannerType == ScannerType.Horizon || m_MountDetails.ScannerType == ScannerType.Orbis)
            {
                if (!string.IsNullOrEmpty(horizonCalibrationFilepath))
                {
                    yamlFileList.Add(horizonCalibrationFilepath);
                }
            }

            if (!string.IsNullOrEmpty(parameterOverrideFile))
            {
                yamlFileList.Add(parameterOverrideFile);
            }

            // Written next to the trajectory file under a fixed name, so each run replaces the
            // previous file.
            var yamlFilePath = Path.Combine(Path.GetDirectoryName(m_ZebTrajectoryFileIn), "nonrigidparams.yaml");

            WriteA2CYamlFile(yamlFilePath, globalStateFilepath, m_SurveyFileOut);

            yamlFileList.Add(yamlFilePath);

            return true;
        }

        /// <summary>
        /// Reads the error report, then writes three outputs into outputFolder: the georeferenced
        /// control points, a .gs-ref file and a dashboard. Dataset "Site" gives
        /// Site_georeferenced.gs-control, Site_static.gs-ref and "Site alignment
        /// dashboard.gs-chart". With no dataset name the prefixes are dropped.
        /// </summary>
        public bool WriteViewerAndDashboardFiles(string errorFilePath, string outputFolder, string datasetName, A2CMethod a2CMethod, out string errorMessage)
        {
            var surveyErrorFileReader = new SurveyErrorFile(errorFilePath);
            if (!surveyErrorFileReader.ReadSurveyErrorFile(out errorMessage, true))
            {
                return false;
            }

            // Write out the resultant control points

            var combinedDatasetName = (string.IsNullOrEmpty(datasetName) ? "" : $"{datasetName}_") + "georeferenced.gs-control";
            // The viewer file holds each error point's target position with its name.
            if (!ViewerControlPointFile.WriteControlPointsToViewerFile(Path.Combine(outputFolder, combinedDatasetName),
                    surveyErrorFileReader.SurveyErrorPoints.Select(x => x.Target).ToList(), surveyErrorFileReader.SurveyErrorPoints.Select(x => x.Name).ToList(), out errorMessage))
            {
                return false;
            }

            // Write out the ref file

            if (!WriteGsRefFile(outputFolder, datasetName, surveyErrorFileReader, a2CMethod, ControlPointCaptureType, out errorMessage))
            {
                return false;
            }

            // Write out the dashboard file

            var dashboardDatasetName = (string.IsNullOrEmpty(datasetName) ? "" : $"{datasetName} ") + "alignment dashboard.gs-chart";
            // The control point file path and a "Rigid" or "Non-Rigid" label go into the dashboard
            // with the error points.
            return AdjustToControlDashboard.WriteDashboardFile(Path.Combine(outputFolder, dashboardDatasetName), datasetName,
                    m_ControlPointsFileIn, a2CMethod == A2CMethod.Rigid ? "Rigid" : "Non-Rigid",
                    surveyErrorFileReader.SurveyErrorPoints, out errorMessage);
        }

        /// <summary>
        /// Builds a .gs-ref file from the aligned trajectory. The poses at the error report's times
        /// are moved near the origin when coordinates are large, the scanner offsets are applied to
        /// them, and they are written with their control point names.
        /// </summary>
        private bool WriteGsRefFile(string outputFolder, string datasetName, SurveyErrorFile errorFileReader, A2CMethod a2CMethod, ReferencePointType referencePointType, out string errorMessage)
        {
            // Read the trajectory
            var alignedTrajectoryFile = "";
            // Non-rigid output is read from results_traj.txt; rigid output is read from "aligned_"
            // plus the input trajectory's file name.
            if (a2CMethod == A2CMethod.NonRigid)
            {
                alignedTrajectoryFile = Path.Combine(outputFolder, s_NonRigidAlignedTrajectoryFile);
            }
            else
            {
                alignedTrajectoryFile = Path.Combine(outputFolder, "aligned_" + Path.GetFileName(m_ZebTrajectoryFileIn));
            }

            if (!File.Exists(alignedTrajectoryFile))
            {
                errorMessage = "Cannot find aligned trajectory file for " + FileTypeUtilities.GsRefFileExtension + " file data.";
                return false;
            }

            if (!RevoTrajectoryRPHPoint.CreateFromFile(alignedTrajectoryFile, out var trajectoryPoints, out errorMessage))
            {
                return false;
            }

            // Work out positions, times and orientations of points when static - so we can re-reference the comparison points

            var timeOrderedSurveyErrorPoints = errorFileReader.SurveyErrorPoints.OrderBy(x => x.Time);

            // Error points are sorted by time first. Each returned pair's key is a position in
            // that time-ordered list, and its value is the pose found at that time.
            if (!TrajectoryMaths.GetMatchedRevoData(timeOrderedSurveyErrorPoints.Select(x => x.Time).ToArray(), 0,
                    trajectoryPoints, out var matchedPoints, out errorMessage))
            {
                return false;
            }

            // The first error point's actual position, in the report's order, sets the offset
            // below.
            var alignedControlPoints = errorFileReader.SurveyErrorPoints.Select(x => x.Actual).ToList();

            // Produce a ref file
            GeoXYZDataPoint trajectoryOffset = null;
            List<RevoTrajectoryRPHPoint> translatedPoints = null;

            // For precise larger coordinates origin to zero to avoid problems with 32-bit magnitudes and precision
            var firstControlX = GetCoordinateOffset(alignedControlPoints[0].X);
            var firstControlY = GetCoordinateOffset(alignedControlPoints[0].Y);
            var firstControlZ = GetCoordinateOffset(alignedControlPoints[0].Z);

            // For example, a first point at (412345.6, 5612378.2, 48.3) gives an offset of
            // (412300, 5612400, 0). Every pose is moved by minus that offset, and the offset
            // itself is stored in the .gs-ref. All-zero offsets leave the poses as they are and
            // store no offset.
            if (firstControlX != 0 || firstControlY != 0 || firstControlZ != 0)
            {
                trajectoryOffset = new GeoXYZDataPoint(firstControlX, firstControlY, firstControlZ);
                translatedPoints = new List<RevoTrajectoryRPHPoint>();
                foreach (var matchedPoint in matchedPoints)
                {
                    var movedPoint = matchedPoint.Value;
                    movedPoint.Translate(-trajectoryOffset);
                    translatedPoints.Add(movedPoint);
                }
            }
            else
            {
                translatedPoints = matchedPoints.Select(x => x.Value).ToList();
            }

            // Scanner offsets are applied to the translated poses, so the resulting statics share
            // their frame.
            if (!TrajectoryMaths.ApplyScannerOffsets(m_MountDetails, translatedPoints, out var movedStatics, out errorMessage))
            {
                return false;
            }

            var timeOrderedSurveyPointNames = timeOrderedSurveyErrorPoints.Select(x => x.Name).ToArray();
            // The keys map each pose back to its name in the time-ordered list, so names follow
            // the same order as translatedPoints.
            var pointNames = matchedPoints.Select(x => timeOrderedSurveyPointNames[x.Key]).ToList();

            var dataToWrite = new GsRefFileContents();

            if (!dataToWrite.CreateFromA2CData(referencePointType, datasetName, m_MountDetails, trajectoryOffset, pointNames, translatedPoints, movedStatics.ToList(), out errorMessage))
            {
                return false;
            }

            var gsRefFileName = (string.IsNullOrEmpty(datasetName) ? "" : $"{datasetName}_") + "static.gs-ref";
            var a2cRefFile = new GsRefJsonFile(Path.Combine(outputFolder, gsRefFileName))
            {
                FileContents = dataToWrite
            };

            return a2cRefFile.Write(out errorMessage);
        }

        /// <summary>
        /// Rounds to the nearest 100. For example, 123456.7 gives 1235 × 100 = 123500. Math.Round
        /// rounds halves to even, so 50 gives 0, 150 gives 200, and any value under 50 gives no
        /// offset.
        /// </summary>
        private double GetCoordinateOffset(double coordinate)
        {
            return Math.Round(coordinate / 100) * 100;
        }

        /// <summary>
        /// Runs the rigid executable with --errors on the non-rigid results trajectory and the same
        /// survey file, then renames the report it leaves as the non-rigid error file.
        /// </summary>
        private bool CreateSurveyErrorFileForNonRigid(string outputFolder, out string errorFilePath, out string errorMessage)
        {
            errorFilePath = "";
            errorMessage = "";

            if (!CheckForRigidA2CResources(out var adjustToControlExePath, out errorMessage))
            {
                return false;
            }

            var alignedTrajectoryFile = Path.Combine(outputFolder, s_NonRigidAlignedTrajectoryFile);
            if (!File.Exists(alignedTrajectoryFile))
            {
                errorMessage = "Aligned trajectory file could not be found - cannot create error report file.";
                return false;
            }

            m_ProgressUpdate?.Invoke("Creating error report file...");
            var processArguments = $"--traj {alignedTrajectoryFile.SurroundWithQuotes()} --survey {m_SurveyFileOut.SurroundWithQuotes()} --output {outputFolder.SurroundWithQuotes()} --errors";
            if (!RunProcess.CreateAndRunProcess(adjustToControlExePath, processArguments, ReportProcessProgress, null, out var exitCode))
            {
                errorMessage = exitCode != 0 ? $"Error trying to create error report file (exit code = {exitCode})." : "Error trying to create error report file.";
                return false;
            }

            return RenameErrorFile(s_NonRigidErrorFile, outputFolder, out errorFilePath, out errorMessage);
        }

        /// <summary>
        /// Moves survey_err.txt in the output folder to the given name. Any existing file of that
        /// name is deleted first, because File.Move will not overwrite. Exceptions become an error
        /// message instead of escaping.
        /// </summary>
        private bool RenameErrorFile(string newName, string outputFolder, out string finalErrorFilePath, out string errorMessage)
        {
            finalErrorFilePath = "";
            errorMessage = "";

            var initialName = Path.Combine(outputFolder, s_DefaultErrorFile);

            if (!File.Exists(initialName))
            {
                errorMessage = "Cannot find error report file to rename.";
                return false;
            }

            var renamedErrorFilePath = Path.Combine(outputFolder, newName);
            try
            {
                // File.Delete does not throw when the file is absent, so a first run needs no
                // existence check.
                File.Delete(renamedErrorFilePath);

                File.Move(initialName, renamedErrorFilePath);

                finalErrorFilePath = renamedErrorFilePath;
            }
            catch (Exception ex)
            {
                errorMessage = "Exception attempting to rename error report file: " + ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Forwards each output line of a child process to the progress callback; a null Data marks
        /// the end of the stream and is skipped.
        /// </summary>
        private void ReportProcessProgress(object sender, DataReceivedEventArgs e)
        {
            if (e != null && e.Data != null)
            {
                m_ProgressUpdate?.Invoke(e.Data);
            }
        }

        /// <summary>
        /// Writes the YAML naming the global state file to load, an empty save path and the survey
        /// file, all through ParameterFileContents.
        /// </summary>
        private void WriteA2CYamlFile(string yamlFilePath, string globalStateFilePath, string surveyFilePath)
        {
            ParameterFileContents parameterFileContents = new ParameterFileContents
            {
                NrrSlam = new NrrSlam { LoadGlobalState = globalStateFilePath, SaveGlobalState = "" },
                Parameters = new Parameters { Constraints = new Constraints { SurveyFile = surveyFilePath } }
            };

            var serializer = new SerializerBuilder().Build();
            var yaml = serializer.Serialize(parameterFileContents);

            // Need to contrive yamldotnet to produce yaml files with the line ending of choice.
            using (var a2cYamlFile = new System.IO.StreamWriter(yamlFilePath))
            {
                // The serializer's text has its CRLF pairs turned into LF, so the file gets LF
                // line endings however StreamWriter is set up.
                a2cYamlFile.Write(yaml.Replace("\r\n", "\n"));
            }
        }
    }
}
