using System;
using GarviTor.LASZConversionUtilities;

namespace GarviTor.Tools.PLYFileCreator.Common
{
    /// <summary>
    /// Holds one conversion's settings, fixed at construction, and runs it through Process; each
    /// call to Process builds a fresh conversion object from the same settings.
    /// </summary>
    public class PLYFileCreatorProcessor
    {
        /// <summary>
        /// None of the inputs are checked here; paths, counts and the buffer extent reach the
        /// conversion exactly as given.
        /// </summary>
        private readonly string m_LAZFile;
        private readonly string m_PLYFile;
        private readonly bool m_ComputePointNormals;
        private readonly string m_TrajFile;
        private readonly double m_BlockBufferExtent;
        private readonly uint m_NearestNeighbourCount;
        private readonly uint m_OctreeBucketSize;
        private readonly uint m_Subsample;
        private readonly Action<string> m_OnProgressUpdate;

        /// <summary>
        /// The constructor of the processor and the following variables as input
        /// </summary>
        /// <param name="lazFile">LAZ file (input)</param>
        /// <param name="plyFile">PLY file (output)</param>
        /// <param name="computePointNormals">When true, the normals will be computed and appended to the corresponding point properties in the output file. Requires map trajectory file</param>
        /// <param name="trajFile">Map trajectory file (.traj) (input). Only required if point normals is true</param>
        /// <param name="blockBufferExtent">Buffer block extent. Only required if point normals is true</param>
        /// <param name="nearestNeighbourCount">Number of points in blockBufferExtent used to compute the kdTree search radius. Only required if point normals is true</param>
        /// <param name="octreeBucketSize">Maximum number of points in each octree leaf node. Only required if point normals is true</param>
        /// <param name="subsample">Interval at which points are taken from the point cloud. (e.g. 2 = every 2nd point)</param>
        /// <param name="onProgressUpdate">delegation that sends back progress updates about the execution process</param>
        public PLYFileCreatorProcessor(
            string lazFile,
            string plyFile,
            bool computePointNormals,
            string trajFile,
            double blockBufferExtent,
            uint nearestNeighbourCount,
            uint octreeBucketSize,
            uint subsample,
            Action<string> onProgressUpdate)
        {
            m_LAZFile = lazFile;
            m_PLYFile = plyFile;
            m_ComputePointNormals = computePointNormals;
            m_TrajFile = trajFile;
            m_BlockBufferExtent = blockBufferExtent;
            m_NearestNeighbourCount = nearestNeighbourCount;
            m_OctreeBucketSize = octreeBucketSize;
            m_Subsample = subsample;
            m_OnProgressUpdate = onProgressUpdate;
        }

        /// <summary>
        /// Creates a PLY file from a LAZ file. Computes point normals and appends them to corresponding point properties in the output file if appropriate flags are set.
        /// </summary>
        /// <param name="errorMessage">out param. Sends error message back if the process did not complete successfully</param>
        /// <returns>True if successfully completed</returns>
        public bool Process(out string errorMessage)
        {

            // The callback may be null; every progress call uses ?.Invoke so a processor built
            // without a listener still runs.
            m_OnProgressUpdate?.Invoke("Starting processing...");
            LASZToPLYConversion lasZToPLYConversion;
            // Normals need the trajectory and neighbourhood settings, so only the second
            // constructor receives them; without normals those four fields are stored but never
            // passed on.
            if (!m_ComputePointNormals)
            {
                lasZToPLYConversion = new LASZToPLYConversion(
                m_LAZFile,
                m_PLYFile,
                m_Subsample);
            }
            else
            {
                // Subsample is passed in both branches, so subsampling applies whether or not
                // normals are computed.
                lasZToPLYConversion = new LASZToPLYConversion(
                m_LAZFile,
                m_PLYFile,
                m_Subsample,
                m_TrajFile,
                m_BlockBufferExtent,
                m_NearestNeighbourCount,
                m_OctreeBucketSize);
            }

            // On failure the "Finished processing." update is never sent, so callers see only the
            // start message and the error text; errorMessage is whatever the conversion set.
            if (!lasZToPLYConversion.CreatePLYFromLASZ(out errorMessage))
                return false;

            m_OnProgressUpdate?.Invoke("Finished processing.");
            return true;
        }
    }
}
