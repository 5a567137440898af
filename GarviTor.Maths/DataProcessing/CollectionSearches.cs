using System;
using System.Collections.Generic;

namespace GarviTor.Maths.DataProcessing
{
    public static class CollectionSearches
    {
        /// <summary>
        /// Finds the index of the value in the ascending array that is closest to the target,
        /// searching forward from searchStartIndex (so a run of rising targets is found in one
        /// pass). On success searchStartIndex is moved to the found index. False when the array is
        /// empty or the start index lies outside it.
        /// </summary>
        public static bool FindClosestPointInSortedArray(IList<double> sortedValues, double target, ref int foundIndex, ref int searchStartIndex)
        {
            if (sortedValues == null || sortedValues.Count == 0 || searchStartIndex < 0 || searchStartIndex >= sortedValues.Count)
            {
                return false;
            }

            int index = searchStartIndex;
            while (index + 1 < sortedValues.Count && sortedValues[index + 1] <= target)
            {
                index++;
            }

            if (index + 1 < sortedValues.Count && Math.Abs(sortedValues[index + 1] - target) < Math.Abs(sortedValues[index] - target))
            {
                index++;
            }

            foundIndex = index;
            searchStartIndex = index;
            return true;
        }
    }
}
