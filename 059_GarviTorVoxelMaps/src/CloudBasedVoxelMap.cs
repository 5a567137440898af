using System;
using System.Collections.Generic;
using System.Linq;

using GarviTor.Spatial;


namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// A base class for the representation of a discretisation of 3D point cloud data into cubic voxels. The voxel
    /// map is not intended to represent separate cuboidal intervals for each axis, so that the cubes have equal
    /// lengths in each dimension. The map must be based on the parameters of at least one voxel in each dimension
    /// being populated, and having a size on each side of <see cref="VoxelMapBase.CubeSize"/>. The voxelisation of the
    /// 3D space is set up so that the 'first edges' are the minimum edges of the first voxel from the origin in each
    /// dimension. For example the defining coordinate of the first voxel is (<see cref="VoxelMapBase.XFirstEdge"/>,
    /// <see cref="VoxelMapBase.YFirstEdge"/>, <see cref="VoxelMapBase.ZFirstEdge"/>). Application specific information
    /// can also be a straightforward part of the voxel map description, such as a time value that may represent the
    /// start, or midpoint, or end of the scan of the 3D data. It is often valid to disregard interpolated parts of the
    /// scan, or other isolated results, by only working with the voxels that meet a threshold number of mapped points.
    /// </summary>
    public abstract class CloudBasedVoxelMap : VoxelMapBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor for a point cloud based voxel map does not initialise the map, just the base class.
        /// </summary>
        public CloudBasedVoxelMap()
            :base()
        {
        }

        /// <summary>
        /// Constructor that is initialised to store point cloud data as a voxel map representation.
        /// </summary>
        /// <param name="pointCloudPoints">A point cloud.</param>
        /// <param name="cubeSize">The height, width and length that each voxel will be,
        /// given the uniform cuboidal discretisation of the 3D space.</param>
        /// <param name="populatedThreshold">The minimum number of points a voxel must have to be
        /// considered populated, which is part of a surface. Set this to 0 if each voxel with at
        /// least one point in should be representing surface.</param>
        /// <param name="scanStartTime">The time at the start of the scan for the recording of the given point cloud.
        /// A value of 0 is appropriate if all the points come from a single scan, or if there is temporal meaning to
        /// a different start time.</param>
        public CloudBasedVoxelMap(
            List<PointCloudPoint> pointCloudPoints,
            double cubeSize,
            uint populatedThreshold,
            double scanStartTime)
            : this(new PointCloudPointList(pointCloudPoints), cubeSize, populatedThreshold, scanStartTime)
        {
            // The first constructor takes the same list as a PointCloudPointList, and
            // PointCloudPoints keeps the original list reference.
            PointCloudPoints = pointCloudPoints;
        }

        /// <summary>
        /// Constructor that is initialised to store point cloud data as a voxel map representation.
        /// </summary>
        /// <param name="pointCloudPoints">A point cloud set of points with x, y and z coordinates.</param>
        /// <param name="cubeSize">The height, width and length that each voxel will be,
        /// given the uniform cuboidal discretisation of the 3D space.</param>
        /// <param name="populatedThreshold">The minimum number of points a voxel must have to be
        /// considered populated, which is part of a surface. Set this to 0 if each voxel with at
        /// least one point in should be representing surface.</param>
        /// <param name="scanStartTime">The time at the start of the scan for the recording of the given point cloud.
        /// A value of 0 is appropriate if all the points come from a single scan, or if there is temporal meaning to
        /// a different start time.</param>
        public CloudBasedVoxelMap(
            IXYZToBeVoxelised pointCloudPoints,
            double cubeSize,
            uint populatedThreshold,
            double scanStartTime)
            : base()
        {
            // Bin counts and first edges stay zero until CalculateVoxelEdges or
            // CopyVoxelParameters sets them, so ProcessData fails before then.
            PointsToVoxelise = pointCloudPoints;
            CubeSize = cubeSize;
            PopulatedThreshold = populatedThreshold;
            ScanStartTime = scanStartTime;
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Populates the voxel map with voxels through the addition of the points from the point cloud.
        /// </summary>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>False if the point cloud can not be added to the map, otherwise true.</returns>
        public abstract bool ProcessData(
            out string errorMessage);

        /// <summary>
        /// Generate the grid of voxels for the map based on the existing point cloud. The voxels will be centred on
        /// the centre of the point cloud extents, as long as that requires that the voxel edges are at least one voxel size
        /// from any points of the point cloud. Otherwise the voxel grid will be just big enough to envelope the point cloud.
        /// </summary>
        /// <param name="extents">The optional limits of the space to create voxels in.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel map can be generated from the existing point cloud.</returns>
        public bool CalculateVoxelEdges(
            ThreeDRange extents,
            out string errorMessage)
        {
            return CalculateVoxelEdges(extents, Calculate1DCentredVoxelEdges, out errorMessage);
        }

        /// <summary>
        /// Generate the grid of voxels for the map based on the existing point cloud.
        /// </summary>
        /// <param name="extents">The optional limits of the space to create voxels in.</param>
        /// <param name="oneDCalculator">The method of calculating which bin the point cloud data belongs in in one dimension.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel map can be generated from the existing point cloud.</returns>
        private bool CalculateVoxelEdges(
            ThreeDRange extents,
            Calculcate1DVoxelEdges oneDCalculator,
            out string errorMessage)
        {
            errorMessage = "";
            if (PointsToVoxelise.IsEmpty)
            {
                errorMessage = "No point cloud data to calculate voxels from.";
                return false;
            }

            if (extents == null)
            {
                // With no extents given, the grid is fitted to the points' own extents. Given
                // extents may exclude some points, which are then dropped by ProcessData.
                extents = PointsToVoxelise.Extents;
            }

            double xFirstEdge, yFirstEdge, zFirstEdge;
            uint xBinCount, yBinCount, zBinCount;
            // The calls short-circuit, so a failure on one axis skips the others and leaves all
            // six parameters unchanged.
            if (!oneDCalculator(extents.XMin, extents.XMax, out xFirstEdge, out xBinCount, out errorMessage) ||
                !oneDCalculator(extents.YMin, extents.YMax, out yFirstEdge, out yBinCount, out errorMessage) ||
                !oneDCalculator(extents.ZMin, extents.ZMax, out zFirstEdge, out zBinCount, out errorMessage))
            {
                return false;
            }

            XFirstEdge = xFirstEdge;
            YFirstEdge = yFirstEdge;
            ZFirstEdge = zFirstEdge;

            XBinCount  = xBinCount;
            YBinCount  = yBinCount;
            ZBinCount  = zBinCount;

            return true;
        }

        /// <summary>
        /// Generate a one dimensional grid of voxels for the map based on the given minimum and maximum values
        /// of the point cloud.
        /// </summary>
        /// <param name="dataMinimum">Minimum coordinate value of the given dimension in the data.</param>
        /// <param name="dataMaximum">Maximum coordinate value of the given dimension in the data.</param>
        /// <param name="firstBinEdge">The first edge of the first voxel of the grid in this dimension.</param>
        /// <param name="numberOfBins">The number of voxels along this dimension.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel grid can be generated based on the point cloud data.</returns>
        private bool Calculate1DCentredVoxelEdges(
            double dataMinimum,
            double dataMaximum,
            out double firstBinEdge,
            out uint numberOfBins,
            out string errorMessage)
        {
            return Calculate1DVoxelEdges(dataMinimum, dataMaximum, AdjustEdgesToCentre, out firstBinEdge, out numberOfBins, out errorMessage);
        }

        /// <summary>
        /// Generate the grid of voxels for the map based on the existing point cloud in its dimension.
        /// </summary>
        /// <param name="dataMinimum">The minimum point in this dimension of the point cloud.</param>
        /// <param name="dataMaximum">The maximum point in this dimension of the point cloud.</param>
        /// <param name="finalAdjustment">A method to make a final adjustment to the voxel edges to achieve the requirement of the base dimension.</param>
        /// <param name="firstBinEdge">The minimum coordinate edge of the first voxel in this dimension.</param>
        /// <param name="numberOfBins">The number of voxels in this dimension.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel map's edges for this dimension can be calculated from the point cloud.</returns>
        private bool Calculate1DVoxelEdges(
            double dataMinimum,
            double dataMaximum,
            AdjustEdges finalAdjustment,
            out double firstBinEdge,
            out uint numberOfBins,
            out string errorMessage)
        {
            firstBinEdge = 0;
            numberOfBins = 0;
            errorMessage = "";

            if (dataMinimum > dataMaximum)
            {
                errorMessage = "Minimum must be less than or equal to maximum.";
                return false;
            }

            // For cube sizes of 1 or more, the range is widened to whole numbers, not to multiples
            // of the cube size. Only sizes below 1 snap to the cube grid.
            double roundedMinimum = Math.Floor(dataMinimum);
            double roundedMaximum = Math.Ceiling(dataMaximum);

            if (CubeSize < 1)
            {
                roundedMinimum = Math.Floor(dataMinimum / CubeSize) * CubeSize;
                roundedMaximum = Math.Ceiling(dataMaximum / CubeSize) * CubeSize;
            }

            // For example, data from 0.3 to 2.7 with a cube size of 0.5 rounds to 0 and 3.0,
            // giving 6 bins. Data from 0.3 to 2.7 with a cube size of 2 rounds to 0 and 3, giving
            // ceil(1.5) = 2 bins.
            numberOfBins = (uint)Math.Ceiling((roundedMaximum - roundedMinimum) / CubeSize);

            // When min equals max and both are whole numbers, the span is zero, so one bin is
            // forced to keep the grid non-empty.
            if (numberOfBins == 0)
            {
                numberOfBins++;
            }

            firstBinEdge = roundedMinimum;

            finalAdjustment(dataMinimum, dataMaximum, roundedMinimum, roundedMaximum, ref firstBinEdge, ref numberOfBins);

            return true;
        }

        /// <summary>
        /// Adjust the voxel edges in one dimension of the voxel map so that the voxels are centred on the data, when
        /// there is more than half a voxel of empty space.
        /// </summary>
        /// <param name="dataMinimum">The minimum point in this dimension of the point cloud.</param>
        /// <param name="dataMaximum">The maximum point in this dimension of the point cloud.</param>
        /// <param name="roundedMinimum">The minimum voxel edge of the rounded first voxel in this dimension.</param>
        /// <param name="roundedMaximum">The maximum voxel edge of the rounded last voxel in this dimension.</param>
        /// <param name="firstBinEdge">The minimum coordinate edge of the first voxel in this dimension.</param>
        /// <param name="numberOfBins">The number of voxels in this dimension.</param>
        private void AdjustEdgesToCentre(double dataMinimum, double dataMaximum, double roundedMinimum, double roundedMaximum, ref double firstBinEdge, ref uint numberOfBins)
        {
            // The empty space is the part of the bins beyond the rounded range. For example, a
            // span of 3 with a cube size of 2 gives 2 bins covering 4, so 1 is empty, which is
            // exactly half a cube and is not shifted.
            double extentFromFirstToLastEdge = numberOfBins * CubeSize;
            double dataDepth = roundedMaximum - roundedMinimum;
            double emptySpace = extentFromFirstToLastEdge - dataDepth;

            // centre the voxels in dimension if there is more than half a voxel of empty space
            if (emptySpace > CubeSize / 2)
            {
                // The shift moves the first edge down by half the empty space, leaving equal
                // padding beyond the rounded range on each side.
                firstBinEdge = firstBinEdge - ((0.5 * emptySpace));
            }
        }

        /// <summary>
        /// Generate the grid of voxels for the map based on the existing point cloud, such that the cubic voxels start/end at
        /// exact multiples of the voxel size into the positive/negative range of the space in each dimension. This is
        /// required to test the analysers match results with a proven voxelisation.
        /// </summary>
        /// <param name="extents">The optional limits of the space to create voxels in.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel map can be generated from the existing point cloud.</returns>
        public bool CalculateVoxelEdgesAsMultipleOfSize(
            ThreeDRange extents,
            out string errorMessage)
        {
            return CalculateVoxelEdges(extents, Calculate1DVoxelEdgesToMultiple, out errorMessage);
        }

        /// <summary>
        /// Generate a one dimensional grid of voxels for the map based on the given minimum and maximum values
        /// of the point cloud.
        /// </summary>
        /// <param name="dataMinimum">Minimum coordinate value of the given dimension in the data.</param>
        /// <param name="dataMaximum">Maximum coordinate value of the given dimension in the data.</param>
        /// <param name="firstBinEdge">The first edge of the first voxel of the grid in this dimension.</param>
        /// <param name="numberOfBins">The number of voxels along this dimension.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <returns>Whether the voxel grid can be generated based on the point cloud data.</returns>
        private bool Calculate1DVoxelEdgesToMultiple(
            double dataMinimum,
            double dataMaximum,
            out double firstBinEdge,
            out uint numberOfBins,
            out string errorMessage)
        {
            return Calculate1DVoxelEdges(dataMinimum, dataMaximum, AdjustEdgesToMultiple, out firstBinEdge, out numberOfBins, out errorMessage);
        }

        /// <summary>
        /// Adjust the voxel edges in one dimension of the voxel map to replicate a voxel map from a different type of scanner,
        /// that we have been using as the model for the analyses.
        /// </summary>
        /// <param name="dataMinimum">The minimum point in this dimension of the point cloud.</param>
        /// <param name="dataMaximum">The maximum point in this dimension of the point cloud.</param>
        /// <param name="roundedMinimum">The minimum voxel edge of the rounded first voxel in this dimension.</param>
        /// <param name="roundedMaximum">The maximum voxel edge of the rounded last voxel in this dimension.</param>
        /// <param name="firstBinEdge">The minimum coordinate edge of the first voxel in this dimension.</param>
        /// <param name="numberOfBins">The number of voxels in this dimension.</param>
        private void AdjustEdgesToMultiple(
            double dataMinimum,
            double dataMaximum,
            double roundedMinimum,
            double roundedMaximum,
            ref double firstBinEdge,
            ref uint numberOfBins)
        {
            // Drops a leading bin that ends at or below the data minimum. When cube size is 1 or
            // more the rounding is to whole numbers, so such a bin can exist.
            if (firstBinEdge + CubeSize <= dataMinimum)
            {
                firstBinEdge = firstBinEdge + CubeSize;
                numberOfBins--;
            }

            // Remove the last empty voxel off the list as we do not need it
            if (numberOfBins > 1 && firstBinEdge + (numberOfBins - 1) * CubeSize >= dataMaximum)
            {
                numberOfBins--;
            }
        }

        /// <summary>
        /// Generate the indices of the voxel (the position in the voxel map in each dimension) that the given point lies within.
        /// </summary>
        /// <param name="x">The x coordinate of a point likely to lie within the voxel map.</param>
        /// <param name="y">The y coordinate of a point likely to lie within the voxel map.</param>
        /// <param name="z">The z coordinate of a point likely to lie within the voxel map.</param>
        /// <param name="xBinIndex">The position in the voxel map in the x dimension.</param>
        /// <param name="yBinIndex">The position in the voxel map in the y dimension.</param>
        /// <param name="zBinIndex">The position in the voxel map in the z dimension.</param>
        /// <returns>Whether the position given is within the extents of the voxel map.</returns>
        public bool GetIndices(
            double x,
            double y,
            double z,
            out int xBinIndex,
            out int yBinIndex,
            out int zBinIndex)
        {
            // Floor makes points below the first edge give negative indices, which are rejected.
            // The edges are fitted to enclose the cloud, so a point exactly on the far edge (a
            // cloud maximum on a multiple of the cube size) belongs to the last bin.
            xBinIndex = FarEdgeToLastBin((int)Math.Floor((x - XFirstEdge) / CubeSize), x, XFirstEdge, XBinCount);
            yBinIndex = FarEdgeToLastBin((int)Math.Floor((y - YFirstEdge) / CubeSize), y, YFirstEdge, YBinCount);
            zBinIndex = FarEdgeToLastBin((int)Math.Floor((z - ZFirstEdge) / CubeSize), z, ZFirstEdge, ZBinCount);

            return (xBinIndex >= 0 && xBinIndex < XBinCount &&
                    yBinIndex >= 0 && yBinIndex < YBinCount &&
                    zBinIndex >= 0 && zBinIndex < ZBinCount);
        }

        private int FarEdgeToLastBin(int binIndex, double value, double firstEdge, uint binCount)
        {
            return binIndex == binCount && value <= firstEdge + binCount * CubeSize * (1 + 1e-12) ? binIndex - 1 : binIndex;
        }

        /// <summary>
        /// Add the given point to the voxel representation.
        /// </summary>
        /// <param name="pointIndex">The index of the point to add.</param>
        /// <param name="xBinIndex">x position in the index representation of the voxel map that this referenced fits in.</param>
        /// <param name="yBinIndex">y position in the index representation of the voxel map that this referenced fits in.</param>
        /// <param name="zBinIndex">z position in the index representation of the voxel map that this referenced fits in.</param>
        /// <returns>Whether the given point fits within the voxel map.</returns>
        protected bool AddPointToVoxel(
            int pointIndex,
            out int xBinIndex,
            out int yBinIndex,
            out int zBinIndex)
        {
            return GetIndices(PointsToVoxelise.XAtIndex(pointIndex), PointsToVoxelise.YAtIndex(pointIndex), PointsToVoxelise.ZAtIndex(pointIndex), out xBinIndex, out yBinIndex, out zBinIndex);
        }

        /// <summary>
        /// Copies the voxel size parameters from one map to another.
        /// </summary>
        /// <param name="other">The map with the parameters to copy from.</param>
        public void CopyVoxelParameters(VoxelMapBase other)
        {
            // Only the grid is copied; CubeSize, PopulatedThreshold and ScanStartTime keep this
            // map's own values, so the two maps can still differ under
            // ProcessingParametersAreEqual.
            XFirstEdge = other.XFirstEdge;
            XBinCount  = other.XBinCount;
            YFirstEdge = other.YFirstEdge;
            YBinCount  = other.YBinCount;
            ZFirstEdge = other.ZFirstEdge;
            ZBinCount  = other.ZBinCount;
        }

        /// <summary>
        /// Clears the list of point cloud points in the voxel, without necessarily recalculated any voxel edges.
        /// </summary>
        public void ClearPointCloudPoints()
        {
            // The map data and grid are untouched, but a later ProcessData will find no points and
            // fail.
            PointsToVoxelise.ClearPoints();
        }

        #endregion // Methods

        #region Properties

        /// <summary>
        /// The point cloud that was used to generate the universal voxel map.
        /// </summary>
        public List<PointCloudPoint> PointCloudPoints
        {
            get;
            set;
        }

        protected IXYZToBeVoxelised PointsToVoxelise
        {
            get;
            set;
        }

        #endregion // Properties

        #region Delegates

        /// <summary>
        /// The calculators are passed as delegates, so the centred and multiple-of-size fits share
        /// one three-axis driver and differ only in the final adjustment.
        /// </summary>
        private delegate bool Calculcate1DVoxelEdges(
            double dataMinimum,
            double dataMaximum,
            out double firstBinEdge,
            out uint numberOfBins,
            out string errorMessage);

        private delegate void AdjustEdges(
            double dataMinimum,
            double dataMaximum,
            double roundedMinimum,
            double roundedMaximum,
            ref double firstBinEdge,
            ref uint numberOfBins);

        #endregion // Delegates
    }
}
