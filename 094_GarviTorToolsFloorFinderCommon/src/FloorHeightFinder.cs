/*
 * Finds a floor height from a point cloud given as three parallel coordinate arrays plus per-point
 * normals. CreateVoxelMap must run and succeed before FindFloorHeight, because it builds the voxel
 * map that FindFloorHeight passes, with the stored Z values and normals, to the
 * FloorHeightFinderExtension method.
 */
using GarviTor.Spatial;
using GarviTor.VoxelMaps;
using System.Collections.Generic;

namespace GarviTor.Tools.FloorFinder.Common
{
    public class FloorHeightFinder
    {
        private readonly double[] m_CloudPointXs;
        private readonly double[] m_CloudPointYs;
        private readonly double[] m_CloudPointZs;
        /// <summary>
        /// Default voxel edge length, replaced when the constructor receives a cubeSize.
        /// </summary>
        private readonly double m_CubeSize = 0.15;
        /// <summary>
        /// Default minimum point count for a voxel to be used, replaced when the constructor
        /// receives a populatedThreshold.
        /// </summary>
        private readonly uint m_PopulatedThreshold = 20;
        private readonly List<GeoXYZDataPoint> m_CloudNormals;
        private readonly System.Action<string> m_ProgressUpdater;
        private DenseIndexedVoxelMap m_CloudVoxelMap;

        public FloorHeightFinder(double[] cloudPointXs, double[] cloudPointYs, double[] cloudPointZs,
            List<GeoXYZDataPoint> cloudNormals, double? cubeSize, uint? populatedThreshold, System.Action<string> onProgressUpdate)
        {
            m_CloudPointXs = cloudPointXs;
            m_CloudPointYs = cloudPointYs;
            m_CloudPointZs = cloudPointZs;
            m_CloudNormals = cloudNormals;

            if (cubeSize.HasValue)
            {
                m_CubeSize = cubeSize.Value;
            }

            if (populatedThreshold.HasValue)
            {
                m_PopulatedThreshold = populatedThreshold.Value;
            }
            m_ProgressUpdater = onProgressUpdate;
        }

        public bool CreateVoxelMap(out string errorMessage)
        {
            errorMessage = "";

            m_ProgressUpdater?.Invoke("Voxelising point cloud data....");

            m_CloudVoxelMap = new DenseIndexedVoxelMap(PointCloudPointArray.CreatePointCloudPointArray(m_CloudPointXs, m_CloudPointYs, m_CloudPointZs),
                m_CubeSize, m_PopulatedThreshold);

            // Edges are calculated before ProcessData; the first failure stops the build and
            // leaves its message in errorMessage.
            if (!m_CloudVoxelMap.CalculateVoxelEdges(null, out errorMessage))
            {
                return false;
            }

            if (!m_CloudVoxelMap.ProcessData(out errorMessage))
            {
                return false;
            }

            return true;
        }

        public bool FindFloorHeight(string floorID, double scannerHeight, double minFloorDistanceFromScanner, double maxFloorDistanceFromScanner, out double floorHeight, out string errorMessage)
        {
            // m_CloudVoxelMap is null until CreateVoxelMap runs, so this call depends on that
            // earlier step.
            return m_CloudVoxelMap.FindFloorHeight(floorID, m_CloudPointZs, m_CloudNormals, scannerHeight, minFloorDistanceFromScanner, maxFloorDistanceFromScanner, out floorHeight, out errorMessage);
        }
    }
}
