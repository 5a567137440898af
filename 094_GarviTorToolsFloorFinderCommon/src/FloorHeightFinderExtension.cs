/*
 * Estimates a floor height from a voxel map by limiting the search to the Z bins between the
 * minimum and maximum distance below the scanner. It then walks the sorted voxel keys in that
 * range and keeps voxels whose points form a flat surface with normals pointing mostly toward
 * positive Z. For each run of keys that shares an X and Y index, it records the Z bin of the last
 * voxel that passed. The Z bin recorded most often wins, and the result is the average of the mean
 * heights of the passing voxels in that bin.
 */
using GarviTor.Spatial;
using GarviTor.VoxelMaps;
using MathNet.Numerics.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Tools.FloorFinder.Common
{
    public static class FloorHeightFinderExtension
    {
        /// <summary>
        /// A voxel passes only if the average Z of its normals is at least this value.
        /// </summary>
        private const double m_FloorNormalZMeanThreshold = 0.5;
        private const double m_NormalZVarianceThreshold = 0.5;
        /// <summary>
        /// This is a variance in squared height units, which is about a 0.022 standard deviation.
        /// </summary>
        private const double m_HeightVarianceThreshold = 0.0005;
        public static bool FindFloorHeight(this DenseIndexedVoxelMap voxelMap, string floorID, double[] cloudZs, List<GeoXYZDataPoint> cloudNormals, double scannerHeight, double minFloorDistanceFromScanner, double maxFloorDistanceFromScanner, out double floorHeight, out string errorMessage)
        {
            floorHeight = 0;
            errorMessage = "";

            // Normals are looked up by the same point indices as cloudZs, so both lists must line
            // up point for point.
            double[] normalZs = cloudNormals.Select(x => x.Z).ToArray();

            List<uint> flooredPoints = new List<uint>();
            uint lowestZIndex = 0;

            // For example, scannerHeight 1.5, max distance 2.0, ZFirstEdge -1.0 and cube size 0.15
            // give floor(0.5/0.15) = 3. Values of 0 or less keep bin 0.
            double lowestIndexVar = Math.Floor((scannerHeight - maxFloorDistanceFromScanner - voxelMap.ZFirstEdge) / voxelMap.CubeSize);
            if (lowestIndexVar > 0)
            {
                if (lowestIndexVar > voxelMap.ZBinCount - 1)
                {
                    errorMessage = floorID + " is outside point cloud.";
                    return false;
                }
                lowestZIndex = (uint)lowestIndexVar;

            }

            ulong lowestExactCombinedIndex = voxelMap.CombinedIndex(0, 0, (int)lowestZIndex);
            int lowestCombinedIndex = 0;

            if (voxelMap.MapData.ContainsKey(lowestExactCombinedIndex))
            {
                lowestCombinedIndex = voxelMap.MapData.IndexOfKey(lowestExactCombinedIndex);
            }
            else
            {
                // When no key is at or above the lowest bound, lowestCombinedIndex stays 0.
                var entry = voxelMap.MapData.FirstOrDefault(x => x.Key >= lowestExactCombinedIndex);
                if (!entry.Equals(default(KeyValuePair<ulong, List<int>>)))
                {
                    lowestCombinedIndex = voxelMap.MapData.IndexOfKey(entry.Key);
                }
            }

            uint highestZIndexVar = voxelMap.ZBinCount - 1;
            // With min distance 1.0 and the values above, this gives ceil(1.5/0.15) = 10. The
            // result is clamped to the top bin.
            double highestIndexVar = Math.Ceiling((scannerHeight - minFloorDistanceFromScanner - voxelMap.ZFirstEdge) / voxelMap.CubeSize);
            if (highestIndexVar < highestZIndexVar)
            {
                if (highestIndexVar < 0)
                {
                    errorMessage = floorID + " is outside point cloud.";
                    return false;
                }
                highestZIndexVar = (uint)highestIndexVar;
            }
            ulong highestExactCombinedIndex = voxelMap.CombinedIndex((int)voxelMap.XBinCount - 1, (int)voxelMap.YBinCount - 1, (int)highestZIndexVar);
            // When no key is at or below the highest bound, the range runs to the last map entry.
            int highestCombinedIndex = voxelMap.MapData.Count - 1;
            if (voxelMap.MapData.ContainsKey(highestExactCombinedIndex))
            {
                highestCombinedIndex = voxelMap.MapData.IndexOfKey(highestExactCombinedIndex);
            }
            else
            {
                var entry = voxelMap.MapData.LastOrDefault(x => x.Key <= highestExactCombinedIndex);
                if (!entry.Equals(default(KeyValuePair<ulong, List<int>>)))
                {
                    highestCombinedIndex = voxelMap.MapData.IndexOfKey(entry.Key);
                }
            }

            uint zlength = highestZIndexVar - lowestZIndex + 1;

            uint[][] Zitems = new uint[zlength][];
            double[][] zsums = new double[zlength][];

            for (uint i = 0; i < zlength; i++)
            {
                Zitems[i] = new uint[voxelMap.YBinCount];
                zsums[i] = new double[voxelMap.YBinCount];
            }
            // The X and Y of the first key in range start the run tracking.
            voxelMap.XYZFromCombined(voxelMap.MapData.Keys[lowestCombinedIndex], out uint xlastIndex, out uint ylastIndex, out uint zlastIndex);
            int lastZindexOfGroup = -1;

            for (int combinedIndex = lowestCombinedIndex; combinedIndex < highestCombinedIndex; combinedIndex++)
            {
                ulong currCombinedIndex = voxelMap.MapData.Keys[combinedIndex];
                voxelMap.XYZFromCombined(currCombinedIndex, out uint xIndex, out uint yIndex, out uint zIndex);
                // A change of X or Y ends a run, and its last accepted Z bin is recorded.
                if (xIndex != xlastIndex || yIndex != ylastIndex)
                {
                    //reset group
                    if (lastZindexOfGroup >= 0)
                    {
                        flooredPoints.Add((uint)lastZindexOfGroup);
                    }
                    lastZindexOfGroup = -1;
                    xlastIndex = xIndex;
                    ylastIndex = yIndex;
                }

                List<int> ptInds = voxelMap.MapData[currCombinedIndex];
                if (ptInds == null || ptInds.Count < voxelMap.PopulatedThreshold)
                {
                    continue;
                }

                double meanNormalZ = ptInds.Select(x => normalZs[x]).Average();
                double normalVariance = ptInds.Select(x => normalZs[x]).Variance();
                double heightVariance = ptInds.Select(x => cloudZs[x]).Variance();

                // A voxel must be populated and flat, with normals that agree, to count as floor.
                if (!(normalVariance <= m_NormalZVarianceThreshold && heightVariance <= m_HeightVarianceThreshold && meanNormalZ >= m_FloorNormalZMeanThreshold))
                    continue;

                // Bin offset is taken relative to lowestZIndex, so Zitems and zsums rows line up
                // with the bin votes.
                uint zgroupNum = zIndex - lowestZIndex;
                // Zitems counts every passing voxel per Z bin and Y, and zsums adds up their mean
                // heights. Both totals are kept beyond the last voxel of each run.
                Zitems[zgroupNum][yIndex]++;
                zsums[zgroupNum][yIndex] += ptInds.Select(x => cloudZs[x]).Average();
                lastZindexOfGroup = (int)zIndex;
            }

            // The final run has no following key to trigger its recording, so it is recorded here.
            if (lastZindexOfGroup >= 0)
            {
                flooredPoints.Add((uint)lastZindexOfGroup);
            }

            if (flooredPoints.Count < 1)
            {
                errorMessage = floorID + " floor surface not found.";
                return false;
            }

            uint[] floorHeightBinCounts = new uint[zlength];
            flooredPoints.ForEach(x => { floorHeightBinCounts[x - lowestZIndex]++; });

            // Array.IndexOf returns the first maximum, so a tie goes to the lower bin. For
            // example, counts [2,5,1] pick bin 1.
            uint highestbin = (uint)Array.IndexOf(floorHeightBinCounts, floorHeightBinCounts.Max());

            // For example, zsums totalling 7.5 over 5 passing voxels in the winning bin give a
            // floorHeight of 1.5.
            floorHeight = zsums[highestbin].Sum() / Zitems[highestbin].Sum(x => x);
            return true;
        }
    }
}
