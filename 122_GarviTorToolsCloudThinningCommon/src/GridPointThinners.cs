/*
 * Implements the per-cell rules that decide which points survive grid thinning. Each thinner's
 * ProcessPoint receives a point's position in the input and a key combining its cell's bin
 * indices. The first point seen in a cell creates that cell's dictionary entry, and later points
 * are compared with it or stored alongside it. After all points are added, RetainedPointIndices
 * yields one index per occupied cell. AverageAsGoThinner instead accumulates an averaged point per
 * cell and exposes its map through GetGrid. DataThinningUtilities converts between ThinningMethod
 * and GridType and lists the point attributes each retention type reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;
using GarviTor.Spatial.PointClouds;
using GarviTor.Utilities.Collections;
using GarviTor.VoxelMaps;

namespace GarviTor.Tools.CloudThinning.Common
{
    public static class DataThinningUtilities
    {
        public static byte RejectedPointDefaultClassification => 7; //ASPRS Rejected point.

        /// <summary>
        /// The point values a retention type reads: averaging builds new points from every value
        /// the points carry; the other types choose among the points by position alone.
        /// </summary>
        public static LasPointDataTypes[] RequiredDataTypes(PointRetentionType pointRetentionType)
        {
            return pointRetentionType == PointRetentionType.Average
                ? new[] { LasPointDataTypes.XYZ, LasPointDataTypes.GpsTime, LasPointDataTypes.Intensity, LasPointDataTypes.RGB }
                : new[] { LasPointDataTypes.XYZ };
        }

        /// <summary>
        /// True for TwoDGrid and ThreeDGrid only; Density returns false.
        /// </summary>
        public static bool IsGridType(ThinningMethod thinningMethod)
        {
            return (thinningMethod == ThinningMethod.TwoDGrid || thinningMethod == ThinningMethod.ThreeDGrid);
        }

        /// <summary>
        /// Density, or any other non-grid value, throws instead of returning a default.
        /// </summary>
        public static GridType ThinningMethodToGridType(ThinningMethod thinningMethod)
        {
            if (thinningMethod == ThinningMethod.ThreeDGrid) return GridType.ThreeD;
            if (thinningMethod == ThinningMethod.TwoDGrid) return GridType.TwoD;
            throw new InvalidCastException("Thinning method is not grid-based.");
        }

        /// <summary>
        /// Inverse of ThinningMethodToGridType; any GridType other than TwoD or ThreeD throws.
        /// </summary>
        public static ThinningMethod GridTypeToThinningMethod(GridType gridType)
        {
            if (gridType == GridType.ThreeD) return ThinningMethod.ThreeDGrid;
            if (gridType == GridType.TwoD) return ThinningMethod.TwoDGrid;
            throw new InvalidCastException("Grid type is invalid.");
        }
    }
    
    #region SimpleComparerGridThinner
    /// <summary>
    /// Stores one SelectedPointData per cell, holding a Z value and a point index. Subclasses
    /// decide in ComparePoint whether a later point replaces it. RetainedPointIndices is null when
    /// FlattenedMapEntries is null.
    /// </summary>
    public abstract class SimpleComparerGridPointThinner : ExistingPointGridPointThinner<SelectedPointData,
        IXYZToBeVoxelised>
    {
        protected abstract void ComparePoint(IXYZToBeVoxelised points, int cloudIndex, ulong gridIndex);
        
        public override IEnumerable<int> RetainedPointIndices => FlattenedMapEntries?.Select(x => x.Index);

        public SimpleComparerGridPointThinner(ThreeDRange extents, double cubeSize, int numberOfCloudPoints, GridType gridType)
            : base(extents, cubeSize, numberOfCloudPoints, gridType)
        {
        }

        protected override void ProcessPoint(IXYZToBeVoxelised points, int index, ulong combinedIndex, int xBinIndex, int yBinIndex, int zBinIndex)
        {
            if (m_GridSelectionMap.TryGetValue(combinedIndex, out var point))
            {
                ComparePoint(points, index, combinedIndex);
            }
            else
            {
                // The first point in a cell is kept unconditionally, and its Z becomes the value
                // later points are compared against.
                var gridData = new SelectedPointData(points.ZAtIndex(index), index);
                m_GridSelectionMap.Add(combinedIndex, gridData);
            }  
        }
    }
    #endregion SimpleComparerGridThinner
    
    #region HighestPointThinner
    public class HighestPointThinner : SimpleComparerGridPointThinner
    {
        public HighestPointThinner(ThreeDRange extents, double cubeSize, int numberOfCloudPoints, GridType gridType)
            : base(extents, cubeSize, numberOfCloudPoints, gridType)
        {
        }

        protected override void ComparePoint(IXYZToBeVoxelised points, int cloudIndex, ulong gridIndex)
        {
            // The comparison is strict, so on equal heights the earlier point stays. Example: Z
            // 5.0 stored first, and a later 5.0 does not replace it.
            if (points.ZAtIndex(cloudIndex) > m_GridSelectionMap[gridIndex].DataValue)
            {
                m_GridSelectionMap[gridIndex].DataValue = points.ZAtIndex(cloudIndex);
                m_GridSelectionMap[gridIndex].Index = cloudIndex;
            }
        }
    }
    #endregion HighestPointThinner
    
    #region LowestPointThinner
    public class LowestPointThinner : SimpleComparerGridPointThinner
    {
        public LowestPointThinner(ThreeDRange extents, double cubeSize, int numberOfCloudPoints, GridType gridType)
            : base(extents, cubeSize, numberOfCloudPoints, gridType)
        {
        }

        protected override void ComparePoint(IXYZToBeVoxelised points, int cloudIndex, ulong gridIndex)
        {
            // Same strict comparison reversed, so ties also keep the earliest of the lowest
            // points.
            if (points.ZAtIndex(cloudIndex) < m_GridSelectionMap[gridIndex].DataValue)
            {
                m_GridSelectionMap[gridIndex].DataValue = points.ZAtIndex(cloudIndex);
                m_GridSelectionMap[gridIndex].Index = cloudIndex;
            }
        }
    }
    #endregion LowestPointThinner
    
    #region MedianHeightPointThinner
    /// <summary>
    /// Keeps every point of each cell in a list, because the median can only be chosen once all
    /// points are known.
    /// </summary>
    public class MedianHeightPointThinner : ExistingPointGridPointThinner
        <List<ImmutableSelectedPointData>, IXYZToBeVoxelised>
    {
        public MedianHeightPointThinner(ThreeDRange extents, double cubeSize,
            int numberOfCloudPoints, GridType gridType) : 
            base(extents, cubeSize, numberOfCloudPoints, gridType)
        {
        }

        protected override void ProcessPoint(IXYZToBeVoxelised points, int index, ulong combinedIndex, int xBinIndex, int yBinIndex, int zBinIndex)
        {
            if (m_GridSelectionMap.TryGetValue(combinedIndex, out var pointList))
            {
               pointList.Add(new ImmutableSelectedPointData(points.ZAtIndex(index), index));
            }
            else
            {
                var pointData = new List<ImmutableSelectedPointData>
                {
                    new ImmutableSelectedPointData(points.ZAtIndex(index), index)
                };
                m_GridSelectionMap.Add(combinedIndex, pointData);
            }
        }
        
        public override IEnumerable<int> RetainedPointIndices
        {
            get
            {
                // Any exception while selecting, including a null FlattenedMapEntries reaching
                // Count(), makes the property return null.
                try
                {
                    var medianPointIndices = FlattenedMapEntries;
                    var retainedData = new List<int>(medianPointIndices.Count());
                    foreach (var medianIndex in medianPointIndices)
                    {
                        // Sorts ascending by Z and skips Count/2 entries, giving the upper median.
                        // With 4 points at Z 1, 2, 3, 4 it skips 2 and keeps Z 3; with 3 points it
                        // keeps the middle one. OrderBy is stable, so equal heights keep their
                        // insertion order.
                        retainedData.Add(medianIndex.OrderBy(x => x.DataValue).Skip(medianIndex.Count / 2)
                            .First().Index);
                    }

                    return retainedData;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
    #endregion MedianHeightPointThinner

    #region ClosestToCentrePointThinner
    /// <summary>
    /// Keeps, in each cell, the point nearest the cell's geometric centre, computed from the grid's
    /// first edges and the bin indices.
    /// </summary>
    public class ClosestToCentrePointThinner : ExistingPointGridPointThinner
        <ClosestToCentrePointThinner.GridCentreData, IXYZToBeVoxelised>
    {
        public override IEnumerable<int> RetainedPointIndices => FlattenedMapEntries?.Select(x => x.Index);

        private readonly double m_HalfCubeSize;
        
        public class GridCentreData
        {
            private readonly double m_CentrePointX;
            private readonly double m_CentrePointY;
            private readonly double m_CentrePointZ;
            public double SmallestDistance { get; set; } = double.MaxValue; // So that any point definately gets selected first time.
            /// <summary>
            /// Stays -1 until the first ComparePoint call, which always replaces it because
            /// SmallestDistance starts at double.MaxValue.
            /// </summary>
            public int Index { get; set; } = -1;
            private readonly GridType m_GridType;

            public GridCentreData(double centrePointX, double centrePointY, double centrePointZ,
                GridType gridType)
            {
                m_CentrePointX = centrePointX;
                m_CentrePointY = centrePointY;
                m_CentrePointZ = centrePointZ;
                m_GridType = gridType;
            }

            public void ComparePoint(IXYZToBeVoxelised points, int index)
            {
                var deltaX = m_CentrePointX - points.XAtIndex(index);
                var deltaY = m_CentrePointY - points.YAtIndex(index);
                double distance;
                // 2D grids measure horizontal distance only, so the Z of the centre is ignored
                // there.
                if (m_GridType == GridType.ThreeD)
                {
                    var deltaZ = m_CentrePointZ - points.ZAtIndex(index);
                    distance = Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY) + (deltaZ * deltaZ));
                }
                else
                {
                    distance = Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));
                }

                // Strict comparison: of two equally distant points, the earlier one is kept.
                if (distance < SmallestDistance)
                {
                    SmallestDistance = distance;
                    Index = index;
                }
            }
        }

        public ClosestToCentrePointThinner(ThreeDRange extents, double cubeSize, int numberOfCloudPoints, GridType gridType) 
            : base(extents, cubeSize, numberOfCloudPoints, gridType)
        {
            // Precomputed so each centre is the cell's lower edge plus half a cube.
            m_HalfCubeSize = cubeSize * 0.5;
        }

        protected override void ProcessPoint(IXYZToBeVoxelised points, int index, ulong combinedIndex, int xBinIndex, int yBinIndex, int zBinIndex)
        {
            if (m_GridSelectionMap.TryGetValue(combinedIndex, out var pointData))
            {
                pointData.ComparePoint(points, index);
            }
            else
            {
                var gridData = new GridCentreData(GridCentrePoint(m_XFirstEdge, xBinIndex),
                    GridCentrePoint(m_YFirstEdge, yBinIndex), GridCentrePoint(m_ZFirstEdge, zBinIndex),
                    m_GridType);
                // The new cell's first point is compared straight away, so Index is set before the
                // entry is stored.
                gridData.ComparePoint(points, index);
                m_GridSelectionMap.Add(combinedIndex, gridData);
            }
        }

        /// <summary>
        /// Example: first edge 10, bin 2 and cube 0.5 give 10 + 1.0 + 0.25 = 11.25.
        /// </summary>
        private double GridCentrePoint(double firstEdge, double binIndex)
        {
            return firstEdge + ((double) binIndex * m_CubeSize) + m_HalfCubeSize;
        }
    }
    #endregion ClosestToCentrePointThinner
    
    /// <summary>
    /// Accumulates an AverageCloudArrayBuilder per cell from the full PointCloudData.
    /// ProcessPoint's index is a position in the active subset and is mapped through m_IndicesToUse
    /// to the point's real index in the cloud.
    /// </summary>
    public class AverageAsGoThinner : CloudVoxeliserBase<IXYZToBeVoxelised>
    {
        protected Dictionary<ulong, AverageCloudArrayBuilder> m_GridPointsMap;
        protected PointCloudData m_Data;
        protected int[] m_IndicesToUse;
        
        public Dictionary<ulong, AverageCloudArrayBuilder> GetGrid() => m_GridPointsMap;
        
        public AverageAsGoThinner(ThreeDRange extents, double cubeSize, PointCloudData data, int[] indicesToUse, 
            int numberOfIndicesToUse, GridType gridType) 
            : base(extents, cubeSize, gridType)
        {
            // Initial capacity only, a quarter of the input count; for example, 1000 points start
            // with room for 250 cells, and the dictionary grows past that if needed.
            m_GridPointsMap = new Dictionary<ulong, AverageCloudArrayBuilder>(numberOfIndicesToUse / 4);
            m_Data = data;
            m_IndicesToUse = indicesToUse;
        }

        protected override void ProcessPoint(IXYZToBeVoxelised point, int index, ulong combinedIndex, int xBinIndex, int yBinIndex, int zBinIndex)
        {
            if (m_GridPointsMap.TryGetValue(combinedIndex, out var avArray))
            {
                // Translates the subset position into a cloud index so the builder reads the right
                // point's attributes.
                avArray.AddPoint(m_Data, m_IndicesToUse[index]);
            }
            else
            {
                var avBuilder = new AverageCloudArrayBuilder(m_Data, m_IndicesToUse[index]);
                avBuilder.SetUncolouredPercentage(100d);
                m_GridPointsMap.Add(combinedIndex, avBuilder);
            }
        }
    }
}
