using System.Collections.Generic;
using GarviTor.Spatial;

namespace GarviTor.VoxelMaps
{
    // Derive from CloudVoxeliserBase now created a Select point version.
    /// <summary>
    /// Base class for classes deriving from CloudVoxeliserBase that create a select point per voxel
    /// version.
    /// </summary>
    /// <typeparam name="T">Type to store in the grids map.</typeparam>
    /// <typeparam name="P">Type that implements IXYZToBeVoxelised</typeparam>
    public abstract class ExistingPointGridPointThinner<T, P> : CloudVoxeliserBase<P> where P : IXYZToBeVoxelised
    {
        // Dictionary used to store grid squares in use.
        protected Dictionary<ulong, T> m_GridSelectionMap;

        /// <summary>
        /// Enumeration of selected points (stored in a dictionary for processing).
        /// </summary>
        protected IEnumerable<T> FlattenedMapEntries => m_GridSelectionMap.Values;

        /// <summary>
        /// Constructor that takes the extents of the data, the size of the cubes used for the
        /// 3D voxelised grid and the number of cloud data points that will be thinned.
        /// </summary>
        /// <param name="extents">Data extents.</param>
        /// <param name="cubeSize">Voxel size in real units.</param>
        /// <param name="numberOfCloudPoints">Count of cloud data points.</param>
        /// <param name="gridType">Thinning gridType.</param>
        public ExistingPointGridPointThinner(ThreeDRange extents, double cubeSize, int numberOfCloudPoints, GridType gridType) :
            base(extents, cubeSize, gridType)
        {
            // Starting capacity assumes about four points per occupied cell; it is only a size
            // hint, and the dictionary grows as needed.
            int initialCapacity = numberOfCloudPoints / s_FractionOfPointsInCapacity;

            m_GridSelectionMap = InitialiseGridList<T>(initialCapacity);
        }
    }
}
