/*
 * Picks the points of one cloud that lie nearest another cloud, up to a requested share. Run
 * checks that both octrees share resolution and depth, then collects the occupied voxels of each.
 * It marks the overlap cloud's voxels in a Saito Euclidean distance transform grid and reads the
 * transformed value at every occupied voxel of the cloud to reduce. Those voxels are taken in
 * ascending order of that value, adding their point indices, until an IOverlapCalculation counter
 * meets a target in voxels or points. Optional passes then add tied voxels.
 */
using GarviTor.General.Extensions;
using GarviTor.Spatial;
using GarviTor.Spatial.DistanceTransformations;
using GarviTor.Spatial.PCL.PCL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Tools.ICPRegistration.Common
{
    public class OverlapFilter
    {
        /// <summary>
        /// Holds either an empty string or the description wrapped in quotes with a leading space,
        /// so it can go straight into the progress text.
        /// </summary>
        private string m_Description = string.Empty;
        private OctreeWithSearchFunctionsWrapper m_PointsetToReduceOctree;
        private OctreeWithSearchFunctionsWrapper m_OverlapPointsetOctree;

        /// <summary>
        /// Passed to the GetOccupiedVoxelIndices call for both octrees, so it governs which voxels
        /// count as occupied in either cloud.
        /// </summary>
        public uint OccupiedVoxelThreshold { get; set; }
        /// <summary>
        /// When set, any voxel with a transformed value of 0 that the percentage cut left out is
        /// still added.
        /// </summary>
        public bool IncludeAllOverlappedVoxels { get; set; } = true;
        /// <summary>
        /// When set, the remaining voxels that share the value of the last voxel taken are added,
        /// so a tie at the cut is not split.
        /// </summary>
        public bool IncludeAdditionalVoxelsBasedOnDistance { get; set; }
        /// <summary>
        /// Chooses whether finalOverlapPercentage is measured against the leaf count or the point
        /// count of the cloud being reduced.
        /// </summary>
        public bool FinalOverlapPercentageRepresentsVoxels { get; set; }

        public OverlapFilter(OctreeWithSearchFunctionsWrapper pointsetToReduceOctree, OctreeWithSearchFunctionsWrapper overlapPointsetOctree)
        {
            m_PointsetToReduceOctree = pointsetToReduceOctree;
            m_OverlapPointsetOctree = overlapPointsetOctree;
        }

        public OverlapFilter(OctreeWithSearchFunctionsWrapper pointsetToReduceOctree, OctreeWithSearchFunctionsWrapper overlapPointsetOctree, string description) :
            this(pointsetToReduceOctree, overlapPointsetOctree)
        {
            if (!string.IsNullOrWhiteSpace(description))
            {
                m_Description = " \"" + description + "\"";
            }
        }

        public bool Run(double finalOverlapPercentage, out List<int> indicesToKeep, out string errorMessage,
            Action<string> progressUpdater = null)
        {
            // The transform grid is built from the overlap octree but read with voxel indices from
            // the other octree. Both must share resolution and depth for an index to name the same
            // cell.
            if (m_OverlapPointsetOctree.Resolution != m_PointsetToReduceOctree.Resolution ||
                m_OverlapPointsetOctree.TreeDepth != m_PointsetToReduceOctree.TreeDepth)
            {
                indicesToKeep = null;
                errorMessage = "Overlap octree and 'to reduce' octree must use a boundary that encompases both point clouds.";
                return false;
            }

            progressUpdater?.Invoke($"Starting final overlap filtering{m_Description}.  Overlap: {finalOverlapPercentage:F1}%, " +
                $"Occupied voxel threshold: {OccupiedVoxelThreshold}....");
            var timeStart = DateTime.Now;

            // Only the voxel coordinates and count are needed from the overlap cloud; its
            // per-voxel point counts are discarded.
            if (!GetOccupiedVoxelIndices(
                m_OverlapPointsetOctree, 
                out var overlapVoxelIndicesX,
                out var overlapVoxelIndicesY,
                out var overlapVoxelIndicesZ,
                out _,
                out _,
                out var overlapPointsetNumberOfOccupiedVoxelsFound,
                out errorMessage))
            {
                indicesToKeep = null;
                return false;
            }

            if (!GetOccupiedVoxelIndices(
                m_PointsetToReduceOctree,
                out var toReduceVoxelIndicesX,
                out var toReduceVoxelIndicesY,
                out var toReduceVoxelIndicesZ,
                out var toReduceContainedPointsCount, 
                out var toReduceOctreeNumberPointsContained, 
                out var toReduceNumberOfOccupiedVoxelsFound,
                out errorMessage))
            {
                indicesToKeep = null;
                return false;
            }

            PerformSaitoDistanceTransform(
                m_OverlapPointsetOctree,
                overlapVoxelIndicesX,
                overlapVoxelIndicesY,
                overlapVoxelIndicesZ,
                overlapPointsetNumberOfOccupiedVoxelsFound,
                out var distanceTransform);

            FindVoxelDistances(
                m_PointsetToReduceOctree,
                toReduceVoxelIndicesX,
                toReduceVoxelIndicesY,
                toReduceVoxelIndicesZ,
                toReduceNumberOfOccupiedVoxelsFound,
                distanceTransform,
                out var voxelDistances);

            IOverlapCalculation overlapCalculation;
            if (FinalOverlapPercentageRepresentsVoxels)
            {
                overlapCalculation = new CountViaVoxels((int)m_PointsetToReduceOctree.LeafCount, finalOverlapPercentage);
            }
            else
            {
                // Point mode needs the per-voxel point counts, which are indexed like the voxel
                // index arrays, so that each voxel taken adds its own count.
                overlapCalculation = new CountViaPoints((int)m_PointsetToReduceOctree.NumberOfPoints, finalOverlapPercentage, toReduceContainedPointsCount);
            }

            if (!GetOverlappedPointIndices(
                    m_PointsetToReduceOctree,
                    toReduceVoxelIndicesX,
                    toReduceVoxelIndicesY,
                    toReduceVoxelIndicesZ,
                    voxelDistances,
                    toReduceOctreeNumberPointsContained, 
                    toReduceNumberOfOccupiedVoxelsFound,
                    overlapCalculation,
                    out indicesToKeep,
                    out errorMessage))
            {
                return false;
            }

            progressUpdater?.Invoke($"Final overlap filtering complete. Retained {indicesToKeep.Count:n0} points. {timeStart.FormatProcessingTime("Elapsed time")}");
            return true;
        }

        /// <summary>
        /// Starts every output at null or zero and turns a false result from the octree into an
        /// error message; on success errorMessage is empty.
        /// </summary>
        private bool GetOccupiedVoxelIndices(OctreeWithSearchFunctionsWrapper octree, out uint[] voxelIndicesX, out uint[] voxelIndicesY, out uint[] voxelIndicesZ, out int[] containedPointsCount, 
            out int totalNumberOfContainedPoints, out int numberOfOccupiedVoxelsFound, out string errorMessage)
        {
            voxelIndicesX = null;
            voxelIndicesY = null;
            voxelIndicesZ = null;
            containedPointsCount = null;
            numberOfOccupiedVoxelsFound = 0;
            totalNumberOfContainedPoints = 0;
            if (!octree.GetOccupiedVoxelIndices(
                    OccupiedVoxelThreshold,
                    ref voxelIndicesX,
                    ref voxelIndicesY,
                    ref voxelIndicesZ,
                    ref containedPointsCount, 
                    ref totalNumberOfContainedPoints,
                    ref numberOfOccupiedVoxelsFound))
            {
                errorMessage = "Failed to find octree voxels";
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        private void PerformSaitoDistanceTransform(OctreeWithSearchFunctionsWrapper octree, uint[] voxelIndicesX, uint[] voxelIndicesY, uint[] voxelIndicesZ, int numberOfOccupiedVoxelsFound, out SaitoEuclideanDistanceTransformation distanceTransform,
            Action<string> progressUpdater = null)
        {
            var timeStart = DateTime.Now;
            // The grid is a cube of 2^TreeDepth cells per axis, for example 256 at depth 8.
            var voxelGridSize = (int)Math.Pow(2, octree.TreeDepth);
            distanceTransform = new SaitoEuclideanDistanceTransformation((uint)voxelGridSize);

            for (var voxelIndex = 0; voxelIndex < numberOfOccupiedVoxelsFound; voxelIndex++)
            {
                distanceTransform.MarkCellAsPopulated(voxelIndicesX[voxelIndex], voxelIndicesY[voxelIndex], voxelIndicesZ[voxelIndex]);
            }

            // The marked overlap voxels are inverted before the transform runs in place.
            // GetOverlappedPointIndices then treats a read value of 0 as an overlapped voxel.
            distanceTransform.InvertBinaryImage();
            distanceTransform.PerformDistanceTransform();
            progressUpdater?.Invoke("PerformSaitoDistanceTransform. " + timeStart.FormatProcessingTime("Elapsed time"));
        }

        /// <summary>
        /// Pairs each occupied voxel's transformed value with its position in the index arrays.
        /// After sorting by value, that position still leads back to the voxel's X, Y and Z
        /// indices.
        /// </summary>
        private void FindVoxelDistances(OctreeWithSearchFunctionsWrapper octree, uint[] voxelIndicesX, uint[] voxelIndicesY, uint[] voxelIndicesZ, int numberOfOccupiedVoxelsFound, 
            SaitoEuclideanDistanceTransformation distanceTransform, out List<(uint, int)> distances, Action<string> progressUpdater = null)
        {
            var timeStart = DateTime.Now;
            distances = new List<(uint, int)>(numberOfOccupiedVoxelsFound);
            for (var voxelIndex = 0; voxelIndex < numberOfOccupiedVoxelsFound; voxelIndex++)
            {
                var posX = voxelIndicesX[voxelIndex];
                var posY = voxelIndicesY[voxelIndex];
                var posZ = voxelIndicesZ[voxelIndex];
                distances.Add((distanceTransform.GetCellValue(posX, posY, posZ), voxelIndex));
            }
            progressUpdater?.Invoke($"{nameof(FindVoxelDistances)},  number of occupied voxels '{numberOfOccupiedVoxelsFound}. {timeStart.FormatProcessingTime("Elapsed time")}");
        }

        private bool GetOverlappedPointIndices(OctreeWithSearchFunctionsWrapper octree, uint[] voxelIndicesX, uint[] voxelIndicesY, uint[] voxelIndicesZ, List<(uint, int)> distances, 
            int totalNumberOfContainedPoints, int numberOfOccupiedVoxelsFound, 
            IOverlapCalculation overlapCalculation, 
            out List<int> indicesToKeep, out string errorMessage, Action<string> progressUpdater = null)
        {
            var timeStart = DateTime.Now;
            indicesToKeep = new List<int>();
            // OrderBy is stable, so voxels with equal values stay in the order the octree listed
            // them.
            var sortedDistances = distances.OrderBy(x => x.Item1).ToList();
            int itemIndex = 0;
            // One buffer sized for every contained point is reused for each voxel. Only its
            // leading voxelFirstPointIndex entries, as left by each GetPointsInVoxel call, are
            // appended.
            var pointIndices = new int[totalNumberOfContainedPoints];
            int voxelFirstPointIndex = 0;
            // The counter returns true while its total is still below the target. The loop
            // therefore stops once a whole voxel brings the total to or past the target, or when
            // the voxels run out. For example, with a target of 300 and voxel counts of 120, 150
            // and 80, the totals run 120, 270, then 350, so 350 points are kept.
            while (overlapCalculation.HaveWeReachedTheOverlapPercentage() && itemIndex < numberOfOccupiedVoxelsFound)
            {
                var voxelIndex = sortedDistances[itemIndex].Item2;
                // Counted before the points are read, using the octree's per-voxel figure rather
                // than the number of indices appended.
                overlapCalculation.Increment(voxelIndex);
                itemIndex++;
                octree.GetPointsInVoxel(
                    voxelIndicesX[voxelIndex], 
                    voxelIndicesY[voxelIndex], 
                    voxelIndicesZ[voxelIndex],
                    ref pointIndices,
                    ref voxelFirstPointIndex);

                 indicesToKeep.AddRange(pointIndices.Take(voxelFirstPointIndex));
            }

            // Because the list is sorted, any zero-valued voxels not yet taken sit directly at
            // itemIndex. If the loop already passed them, nothing is added.
            if (IncludeAllOverlappedVoxels)
            {
                // Include all voxels with a distance = 0
                for (var distance = 0u; itemIndex < numberOfOccupiedVoxelsFound && sortedDistances[itemIndex].Item1 == distance; itemIndex++)
                {
                    var voxelIndex = sortedDistances[itemIndex].Item2;

                    octree.GetPointsInVoxel(
                        voxelIndicesX[voxelIndex],
                        voxelIndicesY[voxelIndex],
                        voxelIndicesZ[voxelIndex],
                        ref pointIndices,
                        ref voxelFirstPointIndex);
                    indicesToKeep.AddRange(pointIndices.Take(voxelFirstPointIndex));
                }
            }

            // The itemIndex > 0 check guards the read of the last voxel taken. For sorted values
            // 0, 0, 1, 1, 1, 2 with the cut after the third voxel, the two remaining 1s are added
            // and the 2 is not. If the zero pass advanced itemIndex, the last value is 0 and the
            // next value is not, so this pass adds nothing.
            if (IncludeAdditionalVoxelsBasedOnDistance && itemIndex > 0)
            {
                for (var distance = sortedDistances[itemIndex-1].Item1; itemIndex < numberOfOccupiedVoxelsFound && sortedDistances[itemIndex].Item1 == distance; itemIndex++)
                {
                    var voxelIndex = sortedDistances[itemIndex].Item2;

                    octree.GetPointsInVoxel(
                        voxelIndicesX[voxelIndex],
                        voxelIndicesY[voxelIndex],
                        voxelIndicesZ[voxelIndex],
                        ref pointIndices,
                        ref voxelFirstPointIndex);
                    indicesToKeep.AddRange(pointIndices.Take(voxelFirstPointIndex));
                }
            }

            // An empty result counts as failure, for example when the target rounds to 0 and no
            // tie pass adds anything.
            if (indicesToKeep.Count == 0)
            {
                errorMessage = "No points were found to overlap";
                return false;
            }

            progressUpdater?.Invoke($"{nameof(GetOverlappedPointIndices)},  number of points returned: {indicesToKeep.Count:n0}. {timeStart.FormatProcessingTime("Elapsed time")}");
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// The first method returns true while more voxels are still wanted, despite its name;
        /// Increment records one voxel taken.
        /// </summary>
        private interface IOverlapCalculation
        {
            bool HaveWeReachedTheOverlapPercentage();
            void Increment(int voxelIndex);
        }

        private class CountViaVoxels : IOverlapCalculation
        {
            private int m_NumberOfVoxelsToKeep;
            private int m_CumulativeSize;

            public CountViaVoxels(int totalNumberOfVoxels, double overlapPercentage)
            {
                // Math.Round uses banker's rounding by default, so 25 leaves at 10% gives 2.5 and
                // a target of 2, while 250 leaves at 40% gives 100.
                m_NumberOfVoxelsToKeep = (int)Math.Round(totalNumberOfVoxels / 100.0 * overlapPercentage);
            }

            public bool HaveWeReachedTheOverlapPercentage()
            {
                return m_CumulativeSize < m_NumberOfVoxelsToKeep;
            }

            public void Increment(int voxelIndex)
            {
                m_CumulativeSize++;
            }
        }

        private class CountViaPoints : IOverlapCalculation
        {
            private int m_NumberOfPointsToKeep;
            private int m_CumulativeSize;
            private int[] m_CountOfPointsWithinVoxels;

            public CountViaPoints(int totalNumberOfPoints, double overlapPercentage, int[] countOfPointsWithinVoxels)
            {
                m_NumberOfPointsToKeep = (int)Math.Round(totalNumberOfPoints / 100.0 * overlapPercentage);
                m_CountOfPointsWithinVoxels = countOfPointsWithinVoxels;
            }

            public bool HaveWeReachedTheOverlapPercentage()
            {
                return m_CumulativeSize < m_NumberOfPointsToKeep;
            }

            public void Increment(int voxelIndex)
            {
                // Indexed by the voxel's position in the occupied-voxel list, which matches the
                // arrays from GetOccupiedVoxelIndices.
                m_CumulativeSize += m_CountOfPointsWithinVoxels[voxelIndex];
            }
        }
    }
}
