/*
 * Works out an orientation angle in radians for a point cloud by chaining its stages: read the
 * point cloud file, compute surface normals from those points, read the trajectory file, align the
 * normals against the trajectory, then derive the angle from the normals. The constructor only
 * stores the settings, and all the work happens in Process. Each stage writes a field that a later
 * stage reads, so the order of the calls matters. The properties expose these intermediate results
 * once Process has run.
 */
using GarviTor.Revo.DataProcessing;
using GarviTor.Spatial;
using GarviTor.Spatial.LASZ;
using GarviTor.Spatial.PCL;
using GarviTor.Spatial.PointClouds;
using laszip.net;
using System;
using System.Collections.Generic;

namespace GarviTor.ZEBClouds
{
    public class CloudOrientation
    {
        #region Fields

        private readonly string m_PointCloudFile;
        private readonly string m_TrajectoryFile;
        private readonly uint m_DecimationRate;
        private readonly uint m_NormalNeighbourSearch;
        private readonly Action<string> m_ProgressUpdate;
        /// <summary>
        /// Filled in stage order by Process and kept afterwards. If a run fails part way, the
        /// results of the earlier stages stay in place.
        /// </summary>
        private List<PointCloudPoint> m_CloudPoints;
        private laszip_header m_CloudFileHeader;
        private RevoTrajectoryPoint[] m_TrajectoryPoints;
        private List<GeoXYZDataPoint> m_CloudNormals;

        #endregion // Fields

        #region Properties

        public List<PointCloudPoint> CloudPoints
        {
            get { return m_CloudPoints; }
        }
        public laszip_header CloudFileHeader
        {
            get { return m_CloudFileHeader; }
        }
        public RevoTrajectoryPoint[] TrajectoryPoints
        {
            get { return m_TrajectoryPoints; }
        }
        public List<GeoXYZDataPoint> CloudNormals
        {
            get { return m_CloudNormals; }
        }

        #endregion // Properties

        #region Constructor

        public CloudOrientation(
            string pointCloudFile,
            string trajectoryFile,
            uint decimationRate,
            uint normalNeighbourSearch,
            Action<string> onProgressUpdate)
        {
            m_PointCloudFile = pointCloudFile;
            m_TrajectoryFile = trajectoryFile;
            m_DecimationRate = decimationRate;
            m_NormalNeighbourSearch = normalNeighbourSearch;
            // The callback may be null, because every progress message is sent through a
            // null-conditional call.
            m_ProgressUpdate = onProgressUpdate;
        }

        #endregion // Constructor

        #region Public

        /// <summary>
        /// Stops at the first stage that returns false and passes that stage's errorMessage back to
        /// the caller.
        /// </summary>
        public bool Process(out double orientationAngleRadians, out string errorMessage)
        {
            // The out parameter has to be assigned before any early return. A failure before the
            // last stage therefore reports 0.
            orientationAngleRadians = 0;

            m_ProgressUpdate?.Invoke("Reading point cloud file...");
            // The points and header are passed by ref, so the reader also receives whatever an
            // earlier call left in them.
            if (!(LASZFileReadWrite.ReadLASZFile(
                    m_PointCloudFile,
                    m_DecimationRate,
                    ref m_CloudPoints,
                    ref m_CloudFileHeader,
                    out errorMessage)))
            {
                return false;
            }

            m_ProgressUpdate?.Invoke("Calculating normals...");
            if (!(DllWrapper.CalculateNormals(
                m_CloudPoints,
                m_NormalNeighbourSearch,
                out m_CloudNormals,
                out errorMessage)))
            {
                return false;
            }

            m_ProgressUpdate?.Invoke("Reading trajectory...");
            if (!(RevoTrajectoryPoint.CreateFromFile(
                m_TrajectoryFile,
                out m_TrajectoryPoints,
                out errorMessage)))
            {
                return false;
            }

            m_ProgressUpdate?.Invoke("Aligning normals...");
            // Needs both the points and the trajectory, so it must follow the trajectory read. It
            // is given the same normals list that the orientation stage reads next.
            if (!(TrajectoryMaths.AlignNormalsToTrajectory(
                m_TrajectoryPoints,
                m_CloudPoints,
                m_CloudNormals,
                out errorMessage)))
            {
                return false;
            }

            m_ProgressUpdate?.Invoke("Calculating orientation...");
            if (!(NormalsUtilities.OrientationFromNormals(
                m_CloudNormals,
                out orientationAngleRadians,
                out errorMessage)))
            {
                return false;
            }

            return true;
        }

        #endregion // Public

    } // End of class.
} // End of namespace.
