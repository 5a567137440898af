/*
 * Base for voxel maps built from a point cloud. It sizes the grid from the cloud's extents or from
 * extents passed in, and maps each point to the bin that contains it. CalculateVoxelEdges sets the
 * first edge and bin count on each axis from CubeSize, so CubeSize must be set before it runs.
 * Subclasses call AddPointToVoxel from ProcessData once the grid exists. CopyVoxelParameters lets
 * one map reuse another map's grid instead of calculating its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial;

namespace GarviTor.Tools.VoxelMaps
{
    public abstract class CloudBasedVoxelMap : VoxelMapBase
    {
        #region Properties

        public List<PointCloudPoint> PointCloudPoints { get; set; }

        #endregion Properties

        #region Constructors

        public CloudBasedVoxelMap() { }

        public CloudBasedVoxelMap(List<PointCloudPoint> pointCloudPoints, double cubeSize, uint populatedThreshold, double scanStartTime)
        {
            PointCloudPoints = pointCloudPoints;
            CubeSize = cubeSize;
            PopulatedThreshold = populatedThreshold;
            ScanStartTime = scanStartTime;
        }

        #endregion Constructors

        public abstract bool ProcessData(out string errorMessage);

        // 'null' value extents indicates we calculte extents here - extents not null indicates maps should share (i.e. not calculate own)
        public bool CalculateVoxelEdges(ThreeDRange extents, out string errorMessage)
        {
            errorMessage = "";
            if (PointCloudPoints == null || PointCloudPoints.Count() < 1)
            {
                errorMessage = "No point cloud data to calculate voxels from.";
                return false;
            }
            // With null extents, the grid is fitted to this cloud's own minimum and maximum on
            // each axis.
            if (extents == null)
            {
                extents = new ThreeDRange(PointCloudPoints.Min(x => x.X), PointCloudPoints.Max(x => x.X), PointCloudPoints.Min(x => x.Y),
                                          PointCloudPoints.Max(x => x.Y), PointCloudPoints.Min(x => x.Z), PointCloudPoints.Max(x => x.Z));
            }

            double xFirstEdge, yFirstEdge, zFirstEdge;
            uint xBinCount, yBinCount, zBinCount;

            // The axes are computed into locals and assigned only after all three succeed, so a
            // failure on any axis leaves the existing grid untouched.
            if (!Calculate1DVoxelEdges(extents.XMin, extents.XMax, out xFirstEdge, out xBinCount, out errorMessage) ||
                !Calculate1DVoxelEdges(extents.YMin, extents.YMax, out yFirstEdge, out yBinCount, out errorMessage) ||
                !Calculate1DVoxelEdges(extents.ZMin, extents.ZMax, out zFirstEdge, out zBinCount, out errorMessage))
            {
                return false;
            }

            XFirstEdge = xFirstEdge;
            XBinCount = xBinCount;
            YFirstEdge = yFirstEdge;
            YBinCount = yBinCount;
            ZFirstEdge = zFirstEdge;
            ZBinCount = zBinCount;

            return true;
        }

        /// <summary>
        /// Snaps the range outward, to whole units when CubeSize is 1 or more or to multiples of
        /// CubeSize when it is smaller, then counts bins. If the bins overshoot the snapped range
        /// by more than half a cube, the first edge moves back by half the overshoot to centre the
        /// data. Example: CubeSize 5 and range 0.2 to 0.8 snap to 0 to 1, giving 1 bin of length 5.
        /// The residual of 4 exceeds 2.5, so the first edge becomes -2 and the bin spans -2 to 3.
        /// </summary>
        private bool Calculate1DVoxelEdges(double dataMinimum, double dataMaximum, out double firstBinEdge, out uint numberOfBins, out string errorMessage)
        {
            firstBinEdge = 0;
            numberOfBins = 0;
            errorMessage = "";

            if (dataMinimum > dataMaximum)
            {
                errorMessage = "Minimum must be less than or equal to maximum.";
                return false;
            }

            double localMinimum = Math.Floor(dataMinimum);
            double localMaximum = Math.Ceiling(dataMaximum);

            if (CubeSize < 1)
            {
                localMinimum = Math.Floor(dataMinimum / CubeSize) * CubeSize;
                localMaximum = Math.Ceiling(dataMaximum / CubeSize) * CubeSize;
            }

            numberOfBins = (uint)Math.Ceiling((localMaximum - localMinimum) / CubeSize);
            // A zero-width range, such as min = max = 2 with CubeSize 1, gives 0 here. It becomes
            // 1 bin, and the residual of 1 then shifts the first edge to 1.5.
            if (numberOfBins == 0)
            {
                numberOfBins++;
            }

            firstBinEdge = localMinimum;
            double noOfBinsLength = numberOfBins * CubeSize;
            double diff = localMaximum - localMinimum;
            double residual = noOfBinsLength - diff;
            if (residual > (CubeSize / 2.0))
            {
                firstBinEdge = firstBinEdge - (0.5 * residual);
            }

            return true;
        }

        /// <summary>
        /// All three out indices are set even for a point outside the grid. The return value says
        /// whether every index lies within its bin count.
        /// </summary>
        protected bool AddPointToVoxel(int pointIndex, out int xBinIndex, out int yBinIndex, out int zBinIndex)
        {
            PointCloudPoint point = PointCloudPoints[pointIndex];
            // A point exactly on the far edge (a cloud maximum on a multiple of the cube size)
            // belongs to the last bin.
            xBinIndex = FarEdgeToLastBin((int)Math.Floor((point.X - XFirstEdge) / CubeSize), point.X, XFirstEdge, XBinCount);
            yBinIndex = FarEdgeToLastBin((int)Math.Floor((point.Y - YFirstEdge) / CubeSize), point.Y, YFirstEdge, YBinCount);
            zBinIndex = FarEdgeToLastBin((int)Math.Floor((point.Z - ZFirstEdge) / CubeSize), point.Z, ZFirstEdge, ZBinCount);

            return (xBinIndex >= 0 && xBinIndex < XBinCount &&
                    yBinIndex >= 0 && yBinIndex < YBinCount &&
                    zBinIndex >= 0 && zBinIndex < ZBinCount);
        }

        /// <summary>
        /// Only an index of exactly binCount is pulled back, and only when the value sits on the
        /// far edge within a relative tolerance of 1e-12. Example: first edge 0, CubeSize 1 and 4
        /// bins; x = 4.0 floors to 4 and becomes bin 3, while x = 4.5 stays 4 and is rejected by
        /// AddPointToVoxel.
        /// </summary>
        private int FarEdgeToLastBin(int binIndex, double value, double firstEdge, uint binCount)
        {
            return binIndex == binCount && value <= firstEdge + binCount * CubeSize * (1 + 1e-12) ? binIndex - 1 : binIndex;
        }

        /// <summary>
        /// Copies only the grid edges and counts. CubeSize and PopulatedThreshold remain this map's
        /// own values.
        /// </summary>
        public void CopyVoxelParameters(VoxelMapBase other)
        {
            XFirstEdge = other.XFirstEdge;
            XBinCount = other.XBinCount;
            YFirstEdge = other.YFirstEdge;
            YBinCount = other.YBinCount;
            ZFirstEdge = other.ZFirstEdge;
            ZBinCount = other.ZBinCount;
        }
    }
}
