/*
 * Maps a retention type to the grid thinner that keeps one existing point per cell. The cube size
 * is the cell edge length, and the grid type defaults to 3D. Average throws
 * NotImplementedException because averaging needs the whole cloud and is built directly as
 * AverageAsGoThinner by CloudThinningProcessor. Any value outside the enum returns null.
 */
using GarviTor.Spatial;
using GarviTor.VoxelMaps;

namespace GarviTor.Tools.CloudThinning.Common
{
    public static class GridPointThinnerFactory
    {
        public static CloudVoxeliserBase<IXYZToBeVoxelised> CreateGridThinner(PointRetentionType pointRetentionType,
            ThreeDRange extents, double cubeSize, int numberOfCloudPoints, GridType gridType = GridType.ThreeD)
        {
            switch (pointRetentionType)
            {
                case PointRetentionType.HighestPoint:
                    return new HighestPointThinner(extents, cubeSize, numberOfCloudPoints, gridType);

                case PointRetentionType.MedianHeight:
                    return new MedianHeightPointThinner(extents, cubeSize, numberOfCloudPoints, gridType);

                case PointRetentionType.LowestHeight:
                    return new LowestPointThinner(extents, cubeSize, numberOfCloudPoints, gridType);

                case PointRetentionType.Central:
                    return new ClosestToCentrePointThinner(extents, cubeSize, numberOfCloudPoints, gridType);

                case PointRetentionType.Average:
                    throw new System.NotImplementedException(
                        "The Thinner method using the Average retention type is not defined here");
                default:
                    return null;
            }
        }
    }
}
