/*
 * Estimates floor heights from a scanner trajectory and a yaw angle from a point cloud, and can
 * write both to a JSON floor file. FindFloorCentres loads the trajectory points and sorts their Z
 * values. It then groups consecutive windows of 2000 heights into floors while each window's mean
 * stays within the floor height of the current floor's running mean. CalculateYawFromCloud reads
 * the LAS/LAZ cloud, decimates it, computes normals and aligns them against the trajectory loaded
 * earlier, derives a yaw from them, and sets widened X bounds. The public entry points run these
 * steps in that order, and WriteJsonFile uses the floor centres and yaw they leave in the object's
 * state.
 */
using laszip.net;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.LASZFiles;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial.PointClouds;
using GarviTor.Utilities.FileHandling;
using MathNet.Spatial.Euclidean;

namespace GarviTor.Tools.FloorFinder.Common
{
    /// <summary>
    /// Results are held in instance state, so one instance serves one trajectory/cloud pair. Read
    /// the public properties only after a run has filled them; until then they are null or zero.
    /// </summary>
    public class FloorCentreFinder
    {
        #region Object variables.

        #region Input member variables.

        private readonly string m_ZebTrajectoryFileIn;
        private readonly string m_PointCloudFileIn;
        private readonly bool m_SingleFloor;
        private readonly UInt32 m_DecimationRate;
        private readonly bool m_XExtentsForRotated;
        private readonly string  m_OutputFolder;
        private readonly Action<string> m_ProgressUpdate;
        #region Floor file only.
        /// <summary>
        /// An empty path turns off floor-path validation, folder creation and the JSON write in
        /// FindFloorCentresAndYaw.
        /// </summary>
        private readonly string m_FloorFileOut = "";
        private readonly double m_FloorOffset = JsonFloorFileHandler.DefaultFloorOffset;
        private readonly double m_CeilingOffset = JsonFloorFileHandler.DefaultCeilingOffset;
        /// <summary>
        /// The minimum rise between a window mean and the current floor's running mean that starts
        /// a new floor. Only the floorHeight constructor changes it from 1.5.
        /// </summary>
        private readonly double m_FloorHeight = 1.5;
        #endregion Floor file only.
        /// <summary>
        /// A value of 1 or less uses every trajectory point when aligning normals.
        /// </summary>
        private readonly uint m_TrajectorySubsampleRate = 1;
        /// <summary>
        /// Neighbour count passed to the normal calculation; only the PDAL constructor overrides
        /// 100.
        /// </summary>
        private readonly UInt32 m_NormalNeighbourSearch = 100;
        #endregion Input member variables.

        /// <summary>
        /// Filled by FindFloorCentres. CalculateYawFromCloud reads it, so it needs that step to
        /// have run first.
        /// </summary>
        private RevoTrajectoryPoint[] m_TrajectoryPoints;
        private List<GeoXYZDataPoint> m_CloudNormals;
        private LasPointReaderArrayAndTime m_CloudPoints;
        private double[] m_SortedHeights;
        private const double s_Rad90deg = (Math.PI / 2d);
        /// <summary>
        /// Trajectory Z values in ascending order. They are computed lazily from the trajectory, so
        /// the getter also works after the single-floor path, which never sets them.
        /// </summary>
        public double[] SortedHeights
        {
            get
            {
                if (m_SortedHeights == null
                    && m_TrajectoryPoints != null)
                {
                    m_SortedHeights = (from x in m_TrajectoryPoints select x.Z).OrderBy(x => x).ToArray();
                }
                return m_SortedHeights;
            }
            private set { m_SortedHeights = value; }
        }
        /// <summary>
        /// Mean height of each 2000-value window of sorted heights, in ascending window order. The
        /// single-floor path stores just the overall mean.
        /// </summary>
        public List<double> WindowAverages { get; private set; }
        /// <summary>
        /// Number of sorted heights averaged per window; the last window may be shorter.
        /// </summary>
        private const Int32 s_WindowLength = 2000;
        /// <summary>
        /// Keys are "floor0", "floor1", and so on. In the multi-floor path they come in ascending
        /// height order because the heights are sorted.
        /// </summary>
        public Dictionary<string, double> FloorCentres { get; private set; }
        /// <summary>
        /// For each window after the first, the mean of the current floor before that window is
        /// merged or rejected; for the first window it is that window's own mean.
        /// </summary>
        public List<double> RunningAverages { get; private set; }
        /// <summary>
        /// Height count behind each floor centre, in the same order as FloorCentres.
        /// </summary>
        public List<Int32> PointsInFloors { get; private set; }
        private const String s_FloorNamePrefix = "floor";

        #region Yaw member variables.
        /// <summary>
        /// Stored in radians. AdjustYawIfPortraitAndGetBounds may lower it by 90 degrees after it
        /// is first derived.
        /// </summary>
        private double m_YawAngleRadians;
        public double YawAngleRadians { get { return m_YawAngleRadians; } }
        /// <summary>
        /// MinX and MaxX are the cloud's X bounds (or the rotated Y bounds for a portrait cloud),
        /// widened by 5% of their own magnitude.
        /// </summary>
        public double MinX { get; private set; }
        public double MaxX { get; private set; }
        /// <summary>
        /// Either the cloud's own coordinate arrays or every DecimationRate-th point, as chosen in
        /// DecimateXYZs.
        /// </summary>
        public Double[] DecimatedCloudPointXs { get; private set; }
        public Double[] DecimatedCloudPointYs { get; private set; }
        public Double[] DecimatedCloudPointZs { get; private set; }
        public List<GeoXYZDataPoint> CloudNormals
        {
            get
            {
                return m_CloudNormals;
            }
            private set
            {
                m_CloudNormals = value;
            }
        }
        #endregion Yaw member variables.
        #endregion Object variables.

        #region Constructors.
        /// <summary>
        /// Shared base for the public constructors. The other settings keep their field defaults
        /// unless a chained constructor assigns them.
        /// </summary>
        private FloorCentreFinder(string zebTrajectoryFileIn, string pointCloudFileIn, Action<string> onProgressUpdate)
        {
            m_ZebTrajectoryFileIn = zebTrajectoryFileIn;
            m_PointCloudFileIn = pointCloudFileIn;
            m_ProgressUpdate = onProgressUpdate;
        }
        /// <summary>
        /// Constructor only used for floor detector handler class, see subsequent constructors for more details.
        /// </summary>
        public FloorCentreFinder(string zebTrajectoryFileIn, string pointCloudFileIn, Action<string> onProgressUpdate, double floorHeight)
        : this(zebTrajectoryFileIn, pointCloudFileIn, onProgressUpdate)
        {
            m_FloorHeight = floorHeight;
        }
        /// <summary>
        /// Constructor used for the GarviTor Floor Finder application.
        /// </summary>
        public FloorCentreFinder(string zebTrajectoryFileIn, string pointCloudFileIn, string floorFileOut,
            double? floorOffset, double? ceilingOffset, Action<string> onProgressUpdate)
        : this(zebTrajectoryFileIn, pointCloudFileIn, onProgressUpdate)
        {
            m_FloorFileOut = floorFileOut;
            // A null offset keeps the JsonFloorFileHandler default.
            if (floorOffset != null) { m_FloorOffset = (double)floorOffset; }
            if (ceilingOffset != null) { m_CeilingOffset = (double)ceilingOffset; }
        }
        /// <summary>
        /// Constructor used for the PDAL Floor Finder application.
        /// PDAL Floor Finder generates floor geometries and PDAL slice control files as output.
        /// </summary>
        public FloorCentreFinder(string zebTrajectoryFileIn, string pointCloudFileIn, bool singleFloor, UInt32 decimationRate,
            uint trajectorySubsamplingRate, UInt32 normalNeighbourSearch, bool xExtentsForRotated, string outputFolder,
            Action<string> onProgressUpdate)
        : this(zebTrajectoryFileIn, pointCloudFileIn, "", null, null, onProgressUpdate)
        {
            // Through the chained call, this constructor has an empty floor file path and default
            // offsets, so FindFloorCentresAndYaw writes no JSON here.
            m_SingleFloor = singleFloor;
            m_DecimationRate = decimationRate;
            m_TrajectorySubsampleRate = trajectorySubsamplingRate;
            m_NormalNeighbourSearch = normalNeighbourSearch;
            m_XExtentsForRotated = xExtentsForRotated;
            m_OutputFolder = outputFolder;
        }
        #endregion Constructors.

        #region Slice method.
        public bool FindFloorCentresAndYaw(out string errorMessage)
        {
            // Zero slice offset and thickness are forwarded to the JSON writer.
            return  FindFloorCentresAndYaw(0, 0, out errorMessage);
        }
        #endregion Slice method.

        #region Execute methods.
        public bool FindFloorCentresAndYaw(double sliceCentreOffset, double sliceThickness, out string errorMessage)
        {
            errorMessage = "";

            // Place holder for input and output file validation.
            if (!FileUtilities.ValidateFileForReading(m_PointCloudFileIn, "point cloud", out errorMessage))
            {
                // The cloud is checked before the trajectory is read, so a bad cloud path fails
                // before any floor work starts.
                return false;
            }
            #region Input/output file validation.
            #region Output file validation.
            // Json file processing.
            if (!String.IsNullOrEmpty(m_FloorFileOut) && !FileUtilities.ValidateFilePath(m_FloorFileOut, s_FloorNamePrefix, ref errorMessage))
            {
                // The output path and its folder are checked and created up front, so a path
                // problem fails before the slower cloud processing.
                return false;
            }
            #region Create output folder.
            if (!String.IsNullOrEmpty(m_FloorFileOut) && !FolderUtilities.CreateFolderForFile(m_FloorFileOut, s_FloorNamePrefix, out errorMessage))
            {
                return false;
            }
            #endregion Create output folder.
            #endregion Output file validation.
            #endregion Input/output file validation.

            // Floors.
            if (!FindFloorCentres(out errorMessage))
            {
                // Floors must come before yaw, because yaw alignment reads the trajectory points
                // that this step loads.
                return false;
            }

            // Orientation using normals.
            if (!CalculateYawFromCloud(out errorMessage))
            {
                return false;
            }

            // The JSON write runs only after both floor centres and yaw are set, because it
            // serialises both.
            if (!String.IsNullOrEmpty(m_FloorFileOut) && !WriteJsonFile(m_FloorFileOut, sliceCentreOffset, sliceThickness, null, out errorMessage))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// This needs FloorCentres and the yaw from a prior run. It is public so callers can write
        /// again later with their own outputFiles map.
        /// </summary>
        public bool WriteJsonFile(string jsonFilePath, double sliceCentreOffset, double sliceThickness, Dictionary<string, List<string>> outputFiles, out string errorMessage)
        {
            return JsonFloorFileHandler.WriteCentreBasedSlicesToFile(jsonFilePath, FloorCentres, m_FloorOffset, m_CeilingOffset, m_YawAngleRadians, sliceThickness, sliceCentreOffset, outputFiles, m_OutputFolder, out errorMessage);
        }
        public bool AnalyzeData(out bool centresFound, out double? yawAngleDegrees, out string errorMessage)
        {
            centresFound = false;
            yawAngleDegrees = null;
            errorMessage = "";

            // Floor centres need only the trajectory, so they are reported even when there is no
            // cloud.
            if (!FindFloorCentres(out errorMessage))
            {
                return false;
            }
            centresFound = true;

            // Without a cloud path the call succeeds with yawAngleDegrees left null.
            if (String.IsNullOrEmpty(m_PointCloudFileIn))
            {
                return true;
            }

            // Place holder for input and output file validation.
            if (!FileUtilities.ValidateFileForReading(m_PointCloudFileIn, "point cloud", out errorMessage))
            {
                return false;
            }
            if (!CalculateYawFromCloud(out errorMessage))
            {
                return false;
            }

            // The reported degrees include any portrait -90 degree adjustment.
            yawAngleDegrees = Trig.RadianToDegree(m_YawAngleRadians);

            return true;
        }
        #endregion Execute methods.

        #region Calculation/process methods
        private bool FindFloorCentres(out string errorMessage)
        {
            errorMessage = "";
            m_ProgressUpdate?.Invoke("Finding floor centres...");

            // The collections below are created only after a successful trajectory read, so a
            // failed read leaves them as they were.
            if (!RevoTrajectoryPoint.CreateFromFile(m_ZebTrajectoryFileIn, out m_TrajectoryPoints, out errorMessage))
            {
                return false;
            }

            WindowAverages = new List<double>();
            FloorCentres = new Dictionary<string, double>();
            RunningAverages = new List<double>();
            PointsInFloors = new List<int>();

            if (m_SingleFloor)
            {
                // Single-floor mode skips windowing: the mean of all trajectory Z values becomes
                // "floor0" and every point counts toward it.
                var centre = m_TrajectoryPoints.Select(x => x.Z).Average();
                FloorCentres.Add(s_FloorNamePrefix + "0", centre);
                WindowAverages.Add(centre);
                RunningAverages.Add(centre);
                PointsInFloors.Add(m_TrajectoryPoints.Count());
                return true;
            }
            SortedHeights = (from x in m_TrajectoryPoints select x.Z).OrderBy(x => x).ToArray();

            var len = SortedHeights.Length;
            var floorCount = 0;

            var pointsInFloor = 0;
            var floorTotal = 0.0;

            // Example with floor height 1.5 and 5000 heights: windows of 2000, 2000 and 1000 with
            // means 0.2, 0.4 and 3.0. The second window (0.4 - 0.2 < 1.5) merges, giving a running
            // mean of 0.3 over 4000 points. The third (3.0 - 0.3 >= 1.5) closes floor0 at 0.3 and
            // starts floor1 at 3.0 with 1000 points.
            for (var i = 0; i < len; i += s_WindowLength)
            {
                var elementsRead = s_WindowLength;
                // The final window takes only the remaining values, so a count that is not a
                // multiple of 2000 still averages correctly.
                if (i + s_WindowLength > len)
                {
                    elementsRead = len - i;
                }
                var sum = SortedHeights.Skip(i).Take(elementsRead).Sum();
                double average = sum / elementsRead;
                WindowAverages.Add(average);
                // The first window seeds the first floor with nothing to compare against.
                if (i == 0)
                {
                    pointsInFloor = elementsRead;
                    floorTotal = sum;
                    RunningAverages.Add(floorTotal / pointsInFloor);
                    continue;
                }

                var runAverage = floorTotal / pointsInFloor;
                RunningAverages.Add(runAverage);
                // Only an upward jump ends a floor, because the heights are sorted and each window
                // mean is at least the running mean.
                if (average - runAverage < m_FloorHeight)
                {
                    floorTotal += sum;
                    pointsInFloor += elementsRead;
                    continue;
                }
                // A floor is closed at its running mean before this window joins it, and the
                // window then seeds the next floor.
                FloorCentres.Add(s_FloorNamePrefix + floorCount++, runAverage);
                PointsInFloors.Add(pointsInFloor);
                pointsInFloor = elementsRead;
                floorTotal = sum;
            }
            
            // The floor still open after the loop is never closed inside it, so it is added here.
            FloorCentres.Add(s_FloorNamePrefix + floorCount++, floorTotal / pointsInFloor);
            PointsInFloors.Add(pointsInFloor);

            return true;
        }
        private bool CalculateYawFromCloud(out string errorMessage)
        {
            errorMessage = "";
            m_ProgressUpdate?.Invoke("Reading point cloud file...");

            // Read point cloud.
            m_CloudPoints = new LasPointReaderArrayAndTime();
            // The full cloud is kept in m_CloudPoints. Alignment and bounds use it, while normals
            // use the decimated copy.
            if (!LASZFileReadWrite.ReadLASZFile(m_PointCloudFileIn, m_CloudPoints, out _, out errorMessage, null, "input"))
            {
                return false;
            }

            // Decimate xyz values so the normal calc can be done quickly
            DecimateXYZs();

            // Calculate normals.
            m_ProgressUpdate?.Invoke("Calculating normals...");
            // Normals are computed on the decimated arrays only, with m_NormalNeighbourSearch
            // neighbours.
            if (!DllWrapper.CalculateNormals(DecimatedCloudPointXs, DecimatedCloudPointYs, DecimatedCloudPointZs, m_NormalNeighbourSearch, out m_CloudNormals, out errorMessage))
            {
                return false;
            }

            // Align the normals
            m_ProgressUpdate?.Invoke("Aligning normals...");
            var localPoints = m_TrajectoryPoints;
            // Subsample Revo points.
            if (m_TrajectorySubsampleRate > 1)
            {
                // Integer division drops the tail. For example, 10 points at rate 3 give 3
                // samples, at indices 0, 3 and 6.
                var newLength = m_TrajectoryPoints.Length / (int)m_TrajectorySubsampleRate;
                localPoints = Enumerable.Range(0, newLength).Select(x => m_TrajectoryPoints[x * m_TrajectorySubsampleRate]).ToArray();
            }

            // The full cloud and the decimation rate are passed alongside normals that came from
            // the decimated points.
            if (!localPoints.AlignNormalsToTrajectory(m_CloudPoints, (int) m_DecimationRate, m_CloudNormals, out errorMessage))
            {
                return false;
            }

            m_ProgressUpdate?.Invoke("Calculating orientation...");

            // The yaw is taken from the aligned normals, then corrected for portrait orientation
            // below.
            if (!m_CloudNormals.OrientationFromNormals(out m_YawAngleRadians, out errorMessage))
            {
                return false;
            }

            m_ProgressUpdate?.Invoke("Checking for portrait...");
            if (!AdjustYawIfPortraitAndGetBounds(out errorMessage))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Leaves the original arrays in place when DecimationRate is 0 or 1, or when the cloud has
        /// no more points than the rate.
        /// </summary>
        private void DecimateXYZs()
        {
            var originalLength = (uint)m_CloudPoints.Count;
            // Decimate clouds - if required
            // Set for case when none is needed
            DecimatedCloudPointXs = m_CloudPoints.XValues;
            DecimatedCloudPointYs = m_CloudPoints.YValues;
            DecimatedCloudPointZs = m_CloudPoints.ZValues;

            if (m_DecimationRate > 1 && originalLength > m_DecimationRate)
            {
                // For example, 10 points at rate 4 give 2 samples, at indices 0 and 4. The last
                // index read is at most count minus rate, so it stays in range.
                var newLength = originalLength / m_DecimationRate;
                DecimatedCloudPointXs = new double[newLength];
                DecimatedCloudPointYs = new double[newLength];
                DecimatedCloudPointZs = new double[newLength];
                uint i = 0;
                for (uint j = 0; j < newLength; j++)
                {
                    DecimatedCloudPointXs[j] = m_CloudPoints.XValues[i];
                    DecimatedCloudPointYs[j] = m_CloudPoints.YValues[i];
                    DecimatedCloudPointZs[j] = m_CloudPoints.ZValues[i];
                    i += m_DecimationRate;
                }
            }
        }

        private bool AdjustYawIfPortraitAndGetBounds(out string errorMessage)
        {
            // The rotation is built from the yaw before any portrait change, so the bounds below
            // describe the cloud turned by the first yaw.
            var matrix = Matrix3D.RotationAroundZAxis(MathNet.Spatial.Units.Angle.FromRadians(m_YawAngleRadians));

            var rotatedXs = new double[m_CloudPoints.Count];
            var rotatedYs = new double[m_CloudPoints.Count];

            // Every cloud point is rotated here, not the decimated set; only the rotated X and Y
            // are kept.
            for (var i = 0; i < m_CloudPoints.Count; i++)
            {
                var incomingPoint = Vector<double>.Build.DenseOfArray(new[] { m_CloudPoints.XValues[i], m_CloudPoints.YValues[i], m_CloudPoints.ZValues[i] });

                var rotated = (matrix * incomingPoint);
                rotatedXs[i] = rotated[0];
                rotatedYs[i] = rotated[1];
            }

            // The bounds helper works on sorted input, hence the sort before each call.
            Array.Sort(rotatedXs);
            if (!CloudBoundsCalculator.GetBoundsFromSorted(rotatedXs, out var xMin, out var xMax, out errorMessage))
            {
                return false;
            }

            Array.Sort(rotatedYs);
            if (!CloudBoundsCalculator.GetBoundsFromSorted(rotatedYs, out var yMin, out var yMax, out errorMessage))
            {
                return false;
            }

            // For a rotation about Z, turning a further -90 degrees maps the rotated Y axis onto
            // X. That is why the Y bounds become the X bounds for a portrait cloud.
            if (xMax - xMin < yMax - yMin)
            {
                // If x extent is smaller than y extent, the cloud is in portrait mode.
                // Thus we need to adjust by increasing the yaw by -90 deg.
                m_YawAngleRadians -= s_Rad90deg;

                MinX = yMin;
                MaxX = yMax;
            }
            else
            {
                // A landscape cloud, including one with equal extents, keeps the first yaw and the
                // rotated X bounds.
                MinX = xMin;
                MaxX = xMax;
            }

            // With this flag off, MinX and MaxX are replaced by bounds of the unrotated X values,
            // whatever the portrait check decided.
            if (!m_XExtentsForRotated)
            { // If set to normal mode, the x extents are taken from the original cloud points.
                var sortedXs = new double[m_CloudPoints.Count];
                Array.Copy(m_CloudPoints.XValues, sortedXs, m_CloudPoints.Count);
                Array.Sort(sortedXs);
                if (!CloudBoundsCalculator.GetBoundsFromSorted(sortedXs, out xMin, out xMax, out errorMessage))
                {
                    return false;
                }

                // The same buffer is reused for the unrotated Y values. A failure while bounding
                // them still aborts the method.
                Array.Copy(m_CloudPoints.YValues, sortedXs, m_CloudPoints.Count);
                Array.Sort(sortedXs);
                if (!CloudBoundsCalculator.GetBoundsFromSorted(sortedXs, out yMin, out yMax, out errorMessage))
                {
                    return false;
                }

                MinX = xMin;
                MaxX = xMax;
            }

            // Widen bounding box extents outwards by 5% of their values.
            MinX = MinX > 0 ? MinX - 0.05 * MinX : MinX + 0.05 * MinX;
            // Each bound moves outward by 5% of its own magnitude, not of the extent. For example,
            // MinX 20 becomes 19 and -20 becomes -21, MaxX 100 becomes 105 and -10 becomes -9.5,
            // and a zero bound stays at zero.
            MaxX = MaxX > 0 ? MaxX + 0.05 * MaxX : MaxX - 0.05 * MaxX;

            return true;
        }
        #endregion Calculation/process methods
    }
}
