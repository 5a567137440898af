using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.VoxelMaps;

namespace GarviTor.Tools.TransientFilter.Common
{
    /// <summary>
    ///     Thins a point cloud by removing points in each grid which are not part of a time value fast fluctuation.
    ///     The expected use for this class is on aggregated data.
    /// </summary>
    /// <typeparam name="P">
    ///     The specific collection used for voxelising and was the input collection type.
    /// </typeparam>
    public class TransientPointThinner<P> :
        ExistingPointGridPointThinner<List<ImmutableSelectedPointData>, P> where P : IXYZToBeVoxelised, IGpsToBeVoxelised
    {
        private readonly Double m_TimeThreshold;
        private readonly Int32 m_PopulatedThreshold;

        /// <summary>
        ///     Initializes a new instance of the <see cref="TransientPointThinner{P}" /> class.
        /// </summary>
        /// <param name="extents">The extents of the original aggregate point cloud.</param>
        /// <param name="cubeSize">The grid cell size.</param>
        /// <param name="numberOfCloudPoints">The number of points in the original aggregate point cloud.</param>
        /// <param name="timeThreshold">The time threshold used when finding transient point.points</param>
        /// <param name="populatedThreshold">The threshold number of points that need to occupy a grid voxel before
        /// any points will be automatically retained</param>
        /// <param name="gridType">The type of grid to voxelise the points into.</param>
        public TransientPointThinner(ThreeDRange extents,
                                     Double cubeSize,
                                     Int32 numberOfCloudPoints,
                                     Double timeThreshold,
                                     Int32 populatedThreshold,
                                     GridType gridType)
            : base(extents, cubeSize, numberOfCloudPoints, gridType)
        {
            m_TimeThreshold = timeThreshold;
            m_PopulatedThreshold = populatedThreshold;
        }

        /// <summary>
        ///     Process a point according to the thinner specific implementation.
        /// </summary>
        /// <param name="points">The original point points.</param>
        /// <param name="index">The index in the collection of points.</param>
        /// <param name="combinedIndex">The combined index to use for lookup within the <see cref="ExistingPointGridPointThinner{T,P}.m_GridSelectionMap"/></param>
        /// <param name="xBinIndex">The X index within the overall number of voxel sections along the X axis.</param>
        /// <param name="yBinIndex">The Y index within the overall number of voxel sections along the Y axis.</param>
        /// <param name="zBinIndex">The Z index within the overall number of voxel sections along the Z axis.</param>
        protected override void ProcessPoint
            (P points, int index, UInt64 combinedIndex, int xBinIndex, int yBinIndex, int zBinIndex)
        {
            // Try add to the existing index array, else create a new list
            if (m_GridSelectionMap.TryGetValue(combinedIndex, out List<ImmutableSelectedPointData> pointDataList))
                pointDataList.Add(new ImmutableSelectedPointData(points.GpsAtIndex(index), index));
            else
            {
                // The first point seen for a cube creates that cube's list. Later points in the
                // same cube append to it.
                List<ImmutableSelectedPointData> newPointDataList = new List<ImmutableSelectedPointData>
                    {new ImmutableSelectedPointData(points.GpsAtIndex(index), index)};
                m_GridSelectionMap.Add(combinedIndex, newPointDataList);
            }
        }

        /// <summary>
        ///     Gets the retained point indices.
        /// </summary>
        /// <value>
        ///     The retained point indices.
        /// </value>
        public override IEnumerable<Int32> RetainedPointIndices
        {
            // Each read of this property re-evaluates every cell. Read it once and keep the
            // result.
            get
            {
                // Local function to process each cell and add any points to keep to the list of indices
                void ProcessCell(List<ImmutableSelectedPointData> cell, List<Int32> retainedIndices)
                {
                    // Get the earliest time value in the cell
                    Double avg = cell.Min(x => x.DataValue);

                    // If the time values spread wider than the threshold, retain all points in the cell
                    if (cell.Max(x => x.DataValue) - avg > m_TimeThreshold)
                        retainedIndices.AddRange(cell.Select(x => x.Index));
                }

                try
                {
                    // Get the flattened list of entries
                    IEnumerable<List<ImmutableSelectedPointData>> flatMap = FlattenedMapEntries;

                    // Now setup and run the linq statement
                    List<Int32> retKeys = new List<Int32>(flatMap.Count());

                    // With a threshold of one, every cell already holds at least one point, so the
                    // per-cell count check is skipped.
                    if (m_PopulatedThreshold == 1)
                    {
                        foreach (List<ImmutableSelectedPointData> pointCells in flatMap)
                        {
                            ProcessCell(pointCells, retKeys);
                        }
                    }
                    else
                    {
                        // Cells holding fewer points than the populated threshold are kept whole
                        // without any time test.
                        foreach (List<ImmutableSelectedPointData> pointCells in flatMap)
                        {
                            // If the populated threshold isn't reached, then retain all points in this grid
                            if (pointCells.Count >= m_PopulatedThreshold)
                            {
                                // Example with threshold 3: times 10.0 and 14.5 give a spread of
                                // 4.5, so the whole cell is kept. Times 10.0 and 13.0 give exactly
                                // 3, so none of that cell's points are kept.
                                ProcessCell(pointCells, retKeys);
                            }
                            else
                                retKeys.AddRange(pointCells.Select(x => x.Index));
                        }
                    }

                    // The query sorts lazily, so ordering happens when the caller enumerates the
                    // result.
                    return from retainedValue in retKeys
                           orderby retainedValue
                           select retainedValue;
                }
                catch
                {
                    // Callers receive null rather than an exception if flattening or evaluating
                    // the cells throws.
                    return null;
                }
            }
        }
    }
}
