using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.General.Comparers;
using GarviTor.Spatial;
using GarviTor.Spatial.PointClouds;

namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// Retains indices for sorted points so it is possible to access the points in each
    /// voxel stored in the voxeliser.
    /// </summary>
    public class IndexVoxeliser
    {
        // Variables used to store grid type, extents, cube size, and bin divisions.
        protected readonly GridType m_GridType;
        /// <summary>
        /// Only ThreeD counts as 3D; every other grid type gets a single Z bin and ignores Z
        /// values.
        /// </summary>
        protected readonly bool m_Is3D;
        protected readonly double m_CubeSize;
        /// <summary>
        /// Reciprocal kept so every bin lookup multiplies instead of divides.
        /// </summary>
        protected readonly double m_InverseCubeSize;
        protected readonly uint m_XBinCount;
        protected readonly double m_XFirstEdge;
        protected readonly uint m_YBinCount;
        protected readonly double m_YFirstEdge;
        protected readonly uint m_ZBinCount;
        protected readonly double m_ZFirstEdge;
        /// <summary>
        /// Row-major strides for the hash: x varies slowest, then y, then z, so sorting by hash
        /// groups points bin by bin.
        /// </summary>
        private readonly ulong m_XIndexScalar;
        private readonly ulong m_YIndexScalar;

        // Variables used to store populated voxel data (after adding points).
        protected int m_CountOfPopulatedVoxels;
        /// <summary>
        /// Holds original point indices reordered so each voxel's points are contiguous; the other
        /// per-voxel arrays index into it.
        /// </summary>
        protected int[] m_PointIndexSortedByVoxel;
        /// <summary>
        /// Offsets into m_PointIndexSortedByVoxel, one per populated voxel, in ascending hash
        /// order.
        /// </summary>
        protected int[] m_FirstSortedPointIndexPerVoxel;
        protected int[] m_CountOfPointsPerVoxel;
        /// <summary>
        /// Maps a voxel hash to its position in the per-voxel arrays; used by
        /// RetrievePointsUsingBinIndex.
        /// </summary>
        protected Dictionary<ulong, uint> m_VoxelHashToVoxelIndex;

        /// <summary>
        /// Count of populated voxels (set when points added).
        /// </summary>
        public int CountOfPopulatedVoxels
        {
            get { return m_CountOfPopulatedVoxels; }
        }

        /// <summary>
        /// Constructor with point extents, cube (voxel) size, and a grid type.
        /// </summary>
        /// <param name="extents">Point cloud extents.</param>
        /// <param name="cubeSize">Grid voxel size in real units.</param>
        /// <param name="gridType">2D or 3D grid.</param>
        public IndexVoxeliser(ThreeDRange extents, double cubeSize, GridType gridType)
        {
            // Store grid type and cube size.
            m_GridType = gridType;
            m_Is3D = m_GridType == GridType.ThreeD;
            m_CubeSize = cubeSize;
            m_InverseCubeSize = 1.0 / cubeSize;

            // Calculate the numbers of bins in each dimension.
            VoxeliseUtilities.Calculate1DGridEdges(extents.XMin, extents.XMax, m_CubeSize, out m_XFirstEdge, out m_XBinCount);
            VoxeliseUtilities.Calculate1DGridEdges(extents.YMin, extents.YMax, m_CubeSize, out m_YFirstEdge, out m_YBinCount);
            if (m_Is3D)
                VoxeliseUtilities.Calculate1DGridEdges(extents.ZMin, extents.ZMax, m_CubeSize, out m_ZFirstEdge, out m_ZBinCount);
            else
            {
                // In 2D the Z edge is kept only so a stored value exists; hashes always use zero
                // for the Z bin.
                m_ZFirstEdge = extents.ZMin;
                m_ZBinCount = 1;
            }

            // Calculate the index scaling.
            m_XIndexScalar = m_YBinCount*m_ZBinCount;
            m_YIndexScalar = m_ZBinCount;
        }

        /// <summary>
        /// Add the points from the pointCloudData to the voxeliser.
        /// </summary>
        /// <param name="pointCloudData">Point data to add.</param>
        public void AddPoints(PointCloudData pointCloudData)
        {
            if (pointCloudData == null)
                throw new ArgumentNullException("Point data cannot be null");
            AddPoints(pointCloudData.XValues, pointCloudData.YValues, pointCloudData.ZValues);
        }

        /// <summary>
        /// Add points to the voxeliser treating the data as 2D.
        /// </summary>
        /// <param name="XValues">X values of the points to add.</param>
        /// <param name="YValues">Y values of the points to add.</param>
        public void AddPoints(double[] XValues, double[] YValues) => AddPoints(XValues, YValues, null);

        /// <summary>
        /// Add points to the voxeliser.
        /// </summary>
        /// <param name="XValues">X values of the points to add.</param>
        /// <param name="YValues">Y values of the points to add.</param>
        /// <param name="ZValues">Z values of the points to add.</param>
        public void AddPoints(double[] XValues, double[] YValues, double[] ZValues)
        {
            if (XValues == null || YValues == null)
                throw new ArgumentNullException("Point data cannot be null");
            // Z is required only for a 3D grid; in 2D it may be null.
            if (m_Is3D && ZValues == null)
                throw new ArgumentNullException("Point data cannot be null");

            int totalNumber = XValues.Length;

            // Empty input resets only the count; arrays from an earlier call stay in place.
            if (totalNumber == 0)
            {
                m_CountOfPopulatedVoxels = 0;
                return;
            }

            // Calculate bin indices for voxel into which all the points lie
            ulong[] voxelHash = new ulong[totalNumber];
            m_PointIndexSortedByVoxel = new int[totalNumber];
            uint xBinIndex = 0;
            uint yBinIndex = 0;
            uint zBinIndex = 0;
            if (m_Is3D)
            {
                for (int i = 0; i < totalNumber; i++)
                {
                    // Bin indices are shared scratch variables; only the hash per point is kept.
                    CalculatePointBinIndex(XValues[i], YValues[i], ZValues[i], ref xBinIndex, ref yBinIndex, ref zBinIndex, ref voxelHash[i]);
                    m_PointIndexSortedByVoxel[i] = i;
                }
            }
            else
            {
                for (int i = 0; i < totalNumber; i++)
                {
                    CalculatePointBinIndex(XValues[i], YValues[i], ref xBinIndex, ref yBinIndex, ref voxelHash[i]);
                    m_PointIndexSortedByVoxel[i] = i;
                }
            }

            // Sort the point index array into voxel order. The hash array acts as the sort key.
            Array.Sort(m_PointIndexSortedByVoxel, new UlongArrayAscendingComparer(voxelHash));

            // Find out how many voxels are populated and create the arrays as appropriate.
            m_CountOfPopulatedVoxels = voxelHash.Distinct().Count();
            m_FirstSortedPointIndexPerVoxel = new int[m_CountOfPopulatedVoxels];
            m_VoxelHashToVoxelIndex = new Dictionary<ulong, uint>(m_CountOfPopulatedVoxels);
            m_CountOfPointsPerVoxel = new int[m_CountOfPopulatedVoxels];

            // The first sorted point always starts voxel 0; the loop then begins at the second
            // point.
            int index = m_PointIndexSortedByVoxel[0];
            uint uniqueVoxelIndex = 0;
            ulong prevVoxelHash = voxelHash[index];
            m_FirstSortedPointIndexPerVoxel[0] = 0;
            m_VoxelHashToVoxelIndex.Add(prevVoxelHash, uniqueVoxelIndex);
            m_CountOfPointsPerVoxel[uniqueVoxelIndex]++;

            for (int i = 1; i < totalNumber; i++)
            {
                index = m_PointIndexSortedByVoxel[i];
                // A hash change marks the start of the next voxel's run; i is its offset in the
                // sorted array.
                if (voxelHash[index] != prevVoxelHash)
                {
                    // On to a new voxel.
                    prevVoxelHash = voxelHash[index];
                    uniqueVoxelIndex++;
                    m_FirstSortedPointIndexPerVoxel[uniqueVoxelIndex] = i;
                    // Dictionary.Add throws on a duplicate key, which cannot happen here because
                    // each hash begins only one run.
                    m_VoxelHashToVoxelIndex.Add(prevVoxelHash, uniqueVoxelIndex);
                }
                m_CountOfPointsPerVoxel[uniqueVoxelIndex]++;
            }
        }

        /// <summary>
        /// Find one random point per voxel.
        /// </summary>
        /// <param name="pointIndices">One selected point per voxel.</param>
        public virtual void FindRandomPointIndexPerVoxel(out int[] pointIndices)
        {
            pointIndices = new int[m_CountOfPopulatedVoxels];
            // A new unseeded Random each call, so picks differ between calls and cannot be
            // repeated.
            var random = new Random();
            for (int i = 0; i < m_CountOfPopulatedVoxels; i++)
            {
                int numberOfPoints = m_CountOfPointsPerVoxel[i];
                // Next(n) returns 0 to n-1, so the pick stays inside this voxel's run.
                int selectOffset = random.Next(numberOfPoints);
                pointIndices[i] = m_PointIndexSortedByVoxel[selectOffset + m_FirstSortedPointIndexPerVoxel[i]];
            }
        }

        /// <summary>
        /// Find the point closest to the centre in each voxel.
        /// </summary>
        /// <param name="pointCloudData">Point cloud data associated with the voxelised data.</param>
        /// <param name="pointIndices">One selected point per voxel.</param>
        public virtual void FindPointIndexClosestToVoxelCentrePerVoxel(PointCloudData pointCloudData, out int[] pointIndices)
        {
            pointIndices = new int[m_CountOfPopulatedVoxels];
            double offsetForHalfABin = m_CubeSize / 2.0;
            for (int i = 0; i < m_CountOfPopulatedVoxels; i++)
            {
                int numberOfPoints = m_CountOfPointsPerVoxel[i];
                // A single point is its own nearest, so the centre calculation is skipped.
                if (numberOfPoints == 1)
                    pointIndices[i] = m_PointIndexSortedByVoxel[m_FirstSortedPointIndexPerVoxel[i]];
                else
                {
                    // Any point in the voxel gives the same bin, so the first one is used to
                    // recover the voxel centre.
                    int index = m_PointIndexSortedByVoxel[m_FirstSortedPointIndexPerVoxel[i]];
                    // Centre is edge plus bin times size plus half a size; e.g. edge 10, size 2,
                    // bin 3 gives 10 + 6 + 1 = 17.
                    double voxelCentreX = (VoxeliseUtilities.BinIndex(pointCloudData.XValues[index], m_XFirstEdge, m_InverseCubeSize) * m_CubeSize + offsetForHalfABin) + m_XFirstEdge;
                    double voxelCentreY = (VoxeliseUtilities.BinIndex(pointCloudData.YValues[index], m_YFirstEdge, m_InverseCubeSize) * m_CubeSize + offsetForHalfABin) + m_YFirstEdge;
                    // In 2D the centre Z is zero and Z is left out of the distance below.
                    double voxelCentreZ = m_Is3D ? (VoxeliseUtilities.BinIndex(pointCloudData.ZValues[index], m_ZFirstEdge, m_InverseCubeSize) * m_CubeSize + offsetForHalfABin) + m_ZFirstEdge : 0.0;
                    // Starting from MaxValue ensures the first point is always taken; ties keep
                    // the earlier point in sorted order.
                    double sqDistanceToCentre = double.MaxValue;

                    for (int j = 0; j < numberOfPoints; j++)
                    {
                        index = m_PointIndexSortedByVoxel[m_FirstSortedPointIndexPerVoxel[i] + j];
                        double distanceSquaredFromCentre = PointUtilities.SqNorm(
                            pointCloudData.XValues[index] - voxelCentreX,
                            pointCloudData.YValues[index] - voxelCentreY,
                            m_Is3D ? pointCloudData.ZValues[index] - voxelCentreZ : 0.0);
                        if (distanceSquaredFromCentre < sqDistanceToCentre)
                        {
                            pointIndices[i] = index;
                            sqDistanceToCentre = distanceSquaredFromCentre;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve the point indices from the voxel with voxelIndex.
        /// </summary>
        /// <param name="voxelIndex">Voxel index to get points for.</param>
        /// <param name="pointIndices">List of indices of points in the voxel.</param>
        /// <returns>True if voxel index was within a voxel, otherwise false.</returns>
        public bool RetrievePointsUsingVoxelIndex(uint voxelIndex, out int[] pointIndices)
        {
            // Check the voxel index is within the range of voxels.
            if (voxelIndex >= m_CountOfPopulatedVoxels)
            {
                pointIndices = null;
                return false;
            }

            // The points are stored in a bucket (in the point index array). So get the index of the
            // first point in the bucket, along with the number of points in the bucket.
            int indexFirstPoint = m_FirstSortedPointIndexPerVoxel[voxelIndex];
            int pointsInVoxel = m_CountOfPointsPerVoxel[voxelIndex];

            // Create the point index list to return and populate from the bucket.
            pointIndices = new int[pointsInVoxel];
            int pointIndicesIndex = 0;
            for (int i = indexFirstPoint; i < indexFirstPoint + pointsInVoxel; i++)
            {
                pointIndices[pointIndicesIndex] = m_PointIndexSortedByVoxel[i];
                pointIndicesIndex++;
            }

            // Everything ok.
            return true;
        }

        /// <summary>
        /// Retrieve the point indices from the voxel with voxelIndex.
        /// </summary>
        /// <param name="voxelIndex">Voxel index to get points for.</param>
        /// <param name="pointIndices">List of indices of points in the voxel.</param>
        /// <returns>True if voxel index was within a voxel, otherwise false.</returns>
        /// <remarks>Used for array ordering.</remarks>
        public bool RetrievePointsUsingVoxelIndex(int voxelIndex, out int[] pointIndices)
        {
            // Check the voxel index is within the range of voxels.
            if (voxelIndex >= m_CountOfPopulatedVoxels)
            {
                pointIndices = null;
                return false;
            }

            // The points are stored in a bucket (in the point index array). So get the index of the
            // first point in the bucket, along with the number of points in the bucket.
            int indexFirstPoint = m_FirstSortedPointIndexPerVoxel[voxelIndex];
            int pointsInVoxel = m_CountOfPointsPerVoxel[voxelIndex];

            // Create the point index list to return and populate from the bucket.
            pointIndices = new int[pointsInVoxel];
            int pointIndicesIndex = 0;
            for (int i = indexFirstPoint; i < indexFirstPoint + pointsInVoxel; i++)
            {
                pointIndices[pointIndicesIndex] = m_PointIndexSortedByVoxel[i];
                pointIndicesIndex++;
            }

            // Everything ok.
            return true;
        }

        /// <summary>
        /// Retrieve the point indices from the voxels with voxelIndex.
        /// </summary>
        /// <param name="voxelIndices">Voxel indices to get points for.</param>
        /// <param name="pointIndices">List of indices of points in the voxel.</param>
        public void RetrievePointsUsingVoxelIndices(uint[] voxelIndices, out int[] pointIndices)
        {
            // Sorts the caller's array in place, so the output follows ascending voxel order and
            // the caller sees its array reordered.
            Array.Sort(voxelIndices);

            int totalVoxels = voxelIndices.Length;
            // Every index must be a valid populated voxel; duplicate indices return their points
            // more than once.
            int totalPoints = voxelIndices.Sum(x => m_CountOfPointsPerVoxel[x]);
            pointIndices = new int[totalPoints];

            int pointIndicesIndex = 0;
            for (int i = 0; i < totalVoxels; i++)
            {
                uint index = voxelIndices[i];
                int indexFirstPoint = m_FirstSortedPointIndexPerVoxel[index];
                int pointsInVoxel = m_CountOfPointsPerVoxel[index];
                for (int j = indexFirstPoint; j < indexFirstPoint + pointsInVoxel; j++)
                {
                    pointIndices[pointIndicesIndex] = m_PointIndexSortedByVoxel[j];
                    pointIndicesIndex++;
                }
            }
        }

        /// <summary>
        /// Retrieve the point indices from the voxels with voxelIndex.
        /// </summary>
        /// <param name="voxelIndices">Voxel indices to get points for.</param>
        /// <param name="pointIndices">List of indices of points in the voxel.</param>
        /// <remarks>Used for array ordering.</remarks>
        public void RetrievePointsUsingVoxelIndices(int[] voxelIndices, out int[] pointIndices)
        {
            Array.Sort(voxelIndices);

            int totalVoxels = voxelIndices.Length;
            int totalPoints = voxelIndices.Sum(x => m_CountOfPointsPerVoxel[x]);
            pointIndices = new int[totalPoints];

            int pointIndicesIndex = 0;
            for (int i = 0; i < totalVoxels; i++)
            {
                int index = voxelIndices[i];
                int indexFirstPoint = m_FirstSortedPointIndexPerVoxel[index];
                int pointsInVoxel = m_CountOfPointsPerVoxel[index];
                for (int j = indexFirstPoint; j < indexFirstPoint + pointsInVoxel; j++)
                {
                    pointIndices[pointIndicesIndex] = m_PointIndexSortedByVoxel[j];
                    pointIndicesIndex++;
                }
            }
        }

        /// <summary>
        /// Retrieve the point indices from the voxel step (voxelBinX, voxelBinY, voxelBinZ).
        /// </summary>
        /// <param name="xBin">X bin number.</param>
        /// <param name="yBin">Y bin number.</param>
        /// <param name="zBin">Z bin number.</param>
        /// <param name="pointIndices">List of indices of points in the voxel.</param>
        /// <returns>True if voxel index was within a voxel, otherwise false.</returns>
        public bool RetrievePointsUsingBinIndex(uint xBin, uint yBin, uint zBin, out int[] pointIndices)
        {
            // Bins must be in the same coordinates as AddPoints; unpopulated or out-of-range bins
            // return false.
            ulong hash = CalculateVoxelHash(xBin, yBin, zBin);
            if (!m_VoxelHashToVoxelIndex.TryGetValue(hash, out uint voxelIndex))
            {
                pointIndices = null;
                return false;
            }
            return RetrievePointsUsingVoxelIndex(voxelIndex, out pointIndices);
        }

        /// <summary>
        /// Calculate point's bin index for three-dimensional grid.
        /// </summary>
        /// <param name="x">Point X value.</param>
        /// <param name="y">Point Y value.</param>
        /// <param name="z">Point Z value.</param>
        /// <param name="xBinIndex">Bin index on X-axis this point lies in.</param>
        /// <param name="yBinIndex">Bin index on Y-axis this point lies in.</param>
        /// <param name="zBinIndex">Bin index on Z-axis this point lies in.</param>
        /// <param name="voxelHash">Voxel hash value.</param>
        private void CalculatePointBinIndex(double x, double y, double z, ref uint xBinIndex, ref uint yBinIndex,
            ref uint zBinIndex, ref ulong voxelHash)
        {
            // Points below the first edge give a negative bin, and the uint cast wraps it to a
            // very large value.
            xBinIndex = (uint)VoxeliseUtilities.BinIndex(x, m_XFirstEdge, m_InverseCubeSize);
            yBinIndex = (uint)VoxeliseUtilities.BinIndex(y, m_YFirstEdge, m_InverseCubeSize);
            zBinIndex = (uint)VoxeliseUtilities.BinIndex(z, m_ZFirstEdge, m_InverseCubeSize);
            voxelHash = CalculateVoxelHash(xBinIndex, yBinIndex, zBinIndex);
        }

        /// <summary>
        /// Calculate point's bin index for two-dimensional grid.
        /// </summary>
        /// <param name="x">Point X value.</param>
        /// <param name="y">Point Y value.</param>
        /// <param name="xBinIndex">Bin index on X-axis this point lies in.</param>
        /// <param name="yBinIndex">Bin index on Y-axis this point lies in.</param>
        /// <param name="voxelHash">Voxel hash value.</param>
        private void CalculatePointBinIndex(double x, double y, ref uint xBinIndex, ref uint yBinIndex, ref ulong voxelHash)
        {
            xBinIndex = (uint)VoxeliseUtilities.BinIndex(x, m_XFirstEdge, m_InverseCubeSize);
            yBinIndex = (uint)VoxeliseUtilities.BinIndex(y, m_YFirstEdge, m_InverseCubeSize);
            voxelHash = CalculateVoxelHash(xBinIndex, yBinIndex, 0);
        }

        /// <summary>
        /// Calculate the voxel hash value for a set of voxel indices.
        /// </summary>
        /// <param name="xBinIndex">X bin index of voxel.</param>
        /// <param name="yBinIndex">Y bin index of voxel.</param>
        /// <param name="zBinIndex">Z bin index of voxel.</param>
        /// <returns>Hash value for a set of voxel indices.</returns>
        protected ulong CalculateVoxelHash(uint xBinIndex, uint yBinIndex, uint zBinIndex)
        {
            // Example with 4 Y bins and 5 Z bins: bin (2,1,3) gives 2*20 + 1*5 + 3 = 48. In 2D z
            // is 0, so the hash is x*YBins + y.
            return xBinIndex * m_XIndexScalar + yBinIndex * m_YIndexScalar + zBinIndex;
        }
    }
}
