/*
 * Colours the points of a voxelised CAD model by whether a scan covers the same voxels, and
 * reports how much of the model the scan covers. The single extension method walks every voxel
 * index of the CAD map and checks the scan map at the same i, j, k. It rewrites the RGB of each
 * CAD point through the index lists in MapData, then derives a percentage from the two voxel
 * counts.
 */
using System.Collections.Generic;
using GarviTor.Spatial;
using GarviTor.VoxelMaps;

namespace GarviTor.Tools.VoxelChangeMap.Common
{
    public static class Cad2ScanVoxelMapExtensions
    {
        /// <summary>
        /// Lookup from voxel class to the VoxelMapBase colour that gets assigned to the points of
        /// that class.
        /// </summary>
        private static readonly Dictionary<VoxelModelClassification, ushort[]> s_Model2SClassifiedPointColours
            = new Dictionary<VoxelModelClassification, ushort[]>
            {
                { VoxelModelClassification.Unpopulated, VoxelMapBase.Black },
                { VoxelModelClassification.NotDone, VoxelMapBase.Grey },
                { VoxelModelClassification.Done, VoxelMapBase.Green },
                { VoxelModelClassification.OutOfSpec, VoxelMapBase.Red }
            };

        private enum VoxelModelClassification
        {
            Unpopulated = 0,
            NotDone = 1,
            Done = 2,
            OutOfSpec = 3,
        };

        /// <summary>
        /// Both maps are indexed with the CAD map's bin counts, so the scan map is expected to
        /// share the same grid. percentageComplete is the share of CAD voxels at or above
        /// PopulatedThreshold whose matching scan voxel is populated.
        /// </summary>
        public static void CompareCadModelToScanMap(this IndexedVoxelMap cadMap, IndexedVoxelMap scanMap, out double percentageComplete)
        {
            percentageComplete = 0;
            var totalModelPopulatedVoxels = 0;
            var totalScanPopulatedVoxels = 0;

            for (int i = 0; i < cadMap.XBinCount; i++)
            {
                for (int j = 0; j < cadMap.YBinCount; j++)
                {
                    for (int k = 0; k < cadMap.ZBinCount; k++)
                    {
                        var cadMapPoints = cadMap.MapData[i][j][k];
                        if (cadMapPoints == null)
                            continue;

                        // Voxels holding fewer points than the threshold are not counted as model
                        // voxels, and their points are coloured black.
                        if (cadMapPoints.Count >= cadMap.PopulatedThreshold)
                        {
                            totalModelPopulatedVoxels++;

                            if (scanMap.IsVoxelPopulated(i, j, k))
                            {
                                cadMapPoints
                                    .ForEach(ptIndex => cadMap.PointCloudPoints[ptIndex].RGB = s_Model2SClassifiedPointColours[VoxelModelClassification.Done]);
                                totalScanPopulatedVoxels++;
                            }
                            else
                            {
                                cadMapPoints
                                    .ForEach(ptIndex => cadMap.PointCloudPoints[ptIndex].RGB = s_Model2SClassifiedPointColours[VoxelModelClassification.NotDone]);
                            }
                        }
                        else
                        {
                            cadMapPoints
                                .ForEach(ptIndex => cadMap.PointCloudPoints[ptIndex].RGB = s_Model2SClassifiedPointColours[VoxelModelClassification.Unpopulated]);
                        }
                    }
                }
            }

            // Example: 40 populated model voxels with 30 matched by the scan give 100.0 * 30 / 40
            // = 75. The 100.0 makes the division of the two integer counts floating-point.
            percentageComplete = 100.0 * totalScanPopulatedVoxels / totalModelPopulatedVoxels;
        }
    }
}
