/*
 * Marks how one voxelised scan differs from a reference scan by recolouring the comparison cloud's
 * points voxel by voxel. At each grid index the comparison voxel is tested against
 * PopulatedThreshold, and the reference voxel is tested through IsVoxelPopulated. The outcome
 * picks a class whose colour is written to the points listed in that voxel. Reference points in
 * voxels that have emptied can be appended to the comparison cloud, so removals show in the same
 * output.
 */
using System.Collections.Generic;
using GarviTor.Spatial;
using GarviTor.VoxelMaps;

namespace GarviTor.Tools.VoxelChangeMap.Common
{
    public static class Scan2ScanVoxelMapExtensions
    {
        private enum VoxelClassification
        {
            Unpopulated = 0,
            New = 1,
            NotNew = 2,
            Removed = 3,
        }

        /// <summary>
        /// Colour per class: new points green, unchanged points grey, removed points blue, sparse
        /// voxels black.
        /// </summary>
        private static readonly Dictionary<VoxelClassification, ushort[]> s_Scan2ScanClassifiedPointColours
            = new Dictionary<VoxelClassification, ushort[]>
                {
                    { VoxelClassification.Unpopulated, VoxelMapBase.Black },
                    { VoxelClassification.New, VoxelMapBase.Green },
                    { VoxelClassification.NotNew, VoxelMapBase.Grey },
                    { VoxelClassification.Removed, VoxelMapBase.Blue }
                };

        /// <summary>
        /// Loops run over the comparison map's bin counts and index the reference map with the same
        /// i, j, k, so both maps need matching grids. comparisonMap.PointCloudPoints grows when
        /// removed points are added; with excludeRemovedVoxels true it keeps its original size.
        /// </summary>
        public static void CompareToReferenceMap(this IndexedVoxelMap comparisonMap, IndexedVoxelMap referenceMap, bool excludeRemovedVoxels)
        {
            for (int i = 0; i < comparisonMap.XBinCount; i++)
            {
                for (int j = 0; j < comparisonMap.YBinCount; j++)
                {
                    for (int k = 0; k < comparisonMap.ZBinCount; k++)
                    {
                        var comparisonMapPoints = comparisonMap.MapData[i][j][k];
                        // A null list means no points fell in that voxel, and the null test comes
                        // first so Count is never read on it.
                        if (comparisonMapPoints != null && comparisonMapPoints.Count >= comparisonMap.PopulatedThreshold)
                        {
                            if (referenceMap.IsVoxelPopulated(i, j, k))
                            {
                                comparisonMapPoints
                                    .ForEach(ptIndex => comparisonMap.PointCloudPoints[ptIndex].RGB = s_Scan2ScanClassifiedPointColours[VoxelClassification.NotNew]);
                            }
                            else
                            {
                                comparisonMapPoints
                                    .ForEach(ptIndex => comparisonMap.PointCloudPoints[ptIndex].RGB = s_Scan2ScanClassifiedPointColours[VoxelClassification.New]);
                            }
                            
                        }
                        else if (referenceMap.IsVoxelPopulated(i, j, k))
                        {
                            if (!excludeRemovedVoxels)
                            {
                                referenceMap.MapData[i][j][k]
                                    .ForEach(
                                        ptIndex =>
                                            {
                                                var pt = referenceMap.PointCloudPoints[ptIndex];
                                                pt.RGB = s_Scan2ScanClassifiedPointColours[VoxelClassification.Removed];
                                                // The point is coloured blue and appended to the
                                                // comparison cloud, so it appears in the written
                                                // output even though no comparison voxel lists it.
                                                comparisonMap.PointCloudPoints.Add(pt);
                                            });
                            }
                        }
                        else if (comparisonMapPoints != null)
                        {
                            comparisonMapPoints
                                .ForEach(ptIndex => comparisonMap.PointCloudPoints[ptIndex].RGB = s_Scan2ScanClassifiedPointColours[VoxelClassification.Unpopulated]);
                        }
                    }
                }
            }
        }
    }
}
