using System;
using System.Collections.Generic;
using System.Diagnostics;
using GarviTor.Spatial;

namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// Base class for classes that derive from voxelising point clouds ready for processing.
    /// </summary>
    /// <typeparam name="P">Type that implements IXYZToBeVoxelised</typeparam>
    public abstract class CloudVoxeliserBase<P> where P : IXYZToBeVoxelised
    {
        // Variables used to store grid type, extents, cube size, and bin divisions.
        protected const int s_FractionOfPointsInCapacity = 4;
        /// <summary>
        /// Same grid layout as IndexVoxeliser, but strides are doubles so the cell count can go
        /// past the uint range.
        /// </summary>
        protected readonly GridType m_GridType;
        protected readonly double m_CubeSize;
        protected readonly uint m_XBinCount;
        protected readonly double m_XFirstEdge;
        protected readonly uint m_YBinCount;
        protected readonly double m_YFirstEdge;
        protected readonly uint m_ZBinCount;
        protected readonly double m_ZFirstEdge;
        private readonly double m_XIndexScalar;
        private readonly double m_YIndexScalar;

        /// <summary>
        /// Default indices are for selected points.
        /// </summary>
        public virtual IEnumerable<int> RetainedPointIndices => null;

        /// <summary>
        /// Each implementing thinner has to implement a point processing method taking as
        /// inputs the point to process, the combined index for the grid, and the grid indices.
        /// </summary>
        /// <param name="point">Point being processed.</param>
        /// <param name="index">Index of point.</param>
        /// <param name="combinedIndex">Combined grid index for the point.</param>
        /// <param name="xBinIndex">X bin index.</param>
        /// <param name="yBinIndex">Y bin index.</param>
        /// <param name="zBinIndex">Z bin index.</param>
        protected abstract void ProcessPoint(P point, int index, ulong combinedIndex, int xBinIndex, int yBinIndex, int zBinIndex);

        /// <summary>
        /// Constructor with point extents, cube (voxel) size, and a grid type.
        /// </summary>
        /// <param name="extents">Point cloud extents.</param>
        /// <param name="cubeSize">Grid voxel size in real units.</param>
        /// <param name="gridType">2D or 3D grid.</param>
        protected CloudVoxeliserBase(ThreeDRange extents, double cubeSize, GridType gridType)
        {
            // Store grid type and cube size.
            m_GridType = gridType;
            m_CubeSize = cubeSize;

            // Calculate the numbers of bins in each dimension.
            VoxeliseUtilities.Calculate1DGridEdges(extents.XMin, extents.XMax, m_CubeSize, out m_XFirstEdge, out m_XBinCount);
            VoxeliseUtilities.Calculate1DGridEdges(extents.YMin, extents.YMax, m_CubeSize, out m_YFirstEdge, out m_YBinCount);
            if (gridType == GridType.ThreeD)
                VoxeliseUtilities.Calculate1DGridEdges(extents.ZMin, extents.ZMax, m_CubeSize, out m_ZFirstEdge, out m_ZBinCount);
            else
            {
                m_ZFirstEdge = extents.ZMin;
                m_ZBinCount = 1;
            }
            // Product taken in double so a large bin count is caught here instead of wrapping.
            double cellCount = (double)m_XBinCount*(double)m_YBinCount*(double)m_ZBinCount;
            if (cellCount > UInt64.MaxValue)
                throw new OverflowException("Thinning Grid cell count is too high.");

            // Calculate the index scaling.
            m_XIndexScalar = (double)m_YBinCount*(double)m_ZBinCount;
            // Strides follow the same x-slowest, z-fastest order used by IndexVoxeliser hashes.
            m_YIndexScalar = m_ZBinCount;
        }

        /// <summary>
        /// Add points to be thinned.
        /// </summary>
        /// <param name="points">Cloud Data of points to thin.</param>
        public void AddPoints(P points)
        {
            // Null or empty input is ignored quietly.
            if (points == null || points.IsEmpty) return;

            // Pre-calculate the reciprocal of the cube size.
            double inverseCubeSize = 1.0 / m_CubeSize;

            // Pre-Process data points.
            for (int i = 0; i < points.Count; i++)
            {
                // Calculate the bin indices for the points and calculate the combined index for the current grid.
                int xBinIndex = (int)VoxeliseUtilities.BinIndex(points.XAtIndex(i), m_XFirstEdge, inverseCubeSize);
                int yBinIndex = (int)VoxeliseUtilities.BinIndex(points.YAtIndex(i), m_YFirstEdge, inverseCubeSize);
                // In 2D the Z bin is always 0, matching the single Z bin set in the constructor.
                int zBinIndex = m_GridType == GridType.ThreeD ? (int)VoxeliseUtilities.BinIndex(points.ZAtIndex(i), m_ZFirstEdge, inverseCubeSize) : 0;

                // Range check the points just to be obsessive.
                if (xBinIndex >= 0 && xBinIndex < m_XBinCount &&
                    yBinIndex >= 0 && yBinIndex < m_YBinCount &&
                    zBinIndex >= 0 && zBinIndex < m_ZBinCount)
                {
                    // Get the combined grid index and call the implemented method to process the point, by passing all the relevant data.
                    ulong combinedIndex = (ulong)((double)xBinIndex*m_XIndexScalar + (double)yBinIndex*m_YIndexScalar + zBinIndex);

                    // Call the implementing class method to handle the processing of the point.
                    ProcessPoint(points, i, combinedIndex, xBinIndex, yBinIndex, zBinIndex);
                 }       
            }
        }

        /// <summary>
        /// Generic to create an estimate of capacity of a data structure.
        /// </summary>
        /// <typeparam name="T">Type that the data structure should retain.</typeparam>
        /// <param name="capacity">Number of T that will be stored.</param>
        /// <returns>Appropriate structure to store T</returns>
        public Dictionary<ulong, T> InitialiseGridList<T>(int capacity) => new Dictionary<ulong, T>(capacity);
    }
}
