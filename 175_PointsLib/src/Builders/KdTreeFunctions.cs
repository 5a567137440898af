/*
 * Chooses a split value along one axis by sampling. When more than three vectors are given,
 * exactly three are drawn at random, and the median of the sample on that axis is returned.
 * RandomSelect draws the subset with the random keep predicate, MedianOfThree orders three values
 * using only a strict less-than, and MedianOfSample ties the two together.
 */
using MathsLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
namespace Builders
{
    internal static partial class KdTreeFunctions
    {
        /// <summary>
        /// lessThan is curried, with lessThan a b meaning a comes before b. first is the median
        /// when third ≤ first ≤ second or second ≤ first ≤ third; second is then checked the same
        /// way, and third is returned otherwise. Example 5, 1, 3: first fails both tests, second is
        /// below first and so is rejected, giving 3.
        /// </summary>
        internal static T MedianOfThree<T>(FSharpFunc<T, FSharpFunc<T, bool>> lessThan, T first, T second, T third)
        {
            bool firstIsMedian;
            if (!lessThan.Invoke(second).Invoke(first) && !lessThan.Invoke(first).Invoke(third))
            {
                firstIsMedian = true;
            }
            else if (lessThan.Invoke(first).Invoke(second))
            {
                firstIsMedian = false;
            }
            else
            {
                firstIsMedian = !lessThan.Invoke(third).Invoke(first);
            }
            if (firstIsMedian)
            {
                return first;
            }
            bool secondIsMedian;
            if (!lessThan.Invoke(first).Invoke(second) && !lessThan.Invoke(second).Invoke(third))
            {
                secondIsMedian = true;
            }
            else if (lessThan.Invoke(second).Invoke(first))
            {
                secondIsMedian = false;
            }
            else
            {
                secondIsMedian = !lessThan.Invoke(third).Invoke(second);
            }
            if (secondIsMedian)
            {
                return second;
            }
            return third;
        }

        /// <summary>
        /// Picks exactly stillToChoose elements at random, each round keeping each candidate with
        /// chance stillToChoose / possible.Length. Too many kept means retrying on that subset, too
        /// few means banking them and drawing the rest from the leftovers. A stillToChoose larger
        /// than the number of elements available is rejected.
        /// </summary>
        internal static T[] RandomSelect<T>(MailBoxRandom random, T[] possible, T[] keepAccumulator, int stillToChoose)
        {
            // Without this check, a request for more items than exist would leave the loop drawing
            // from ever-smaller leftovers without ever reaching the count.
            if (stillToChoose > possible.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(stillToChoose), "Cannot choose more items than there are candidates.");
            }
            while (true)
            {
                Tuple<T[], T[]> partition = ArrayModule.Partition<T>(new KdTreeFunctions.RandomSelector<T>(random, possible, stillToChoose), possible);
                T[] keep = partition.Item1;
                T[] leftover = partition.Item2;
                // Example with 10 candidates and 3 to choose: keeping 3 returns at once, keeping 5
                // retries on those 5 for 3, and keeping 2 banks them and draws 1 from the 8
                // leftovers.
                if (keep.Length == stillToChoose)
                {
                    // Banked elements come before this round's elements.
                    return ArrayModule.Concat<T>(new[] { keepAccumulator, keep });
                }
                if (keep.Length > stillToChoose)
                {
                    possible = keep;
                }
                else
                {
                    keepAccumulator = ArrayModule.Concat<T>(new[] { keepAccumulator, keep });
                    stillToChoose = stillToChoose - keep.Length;
                    possible = leftover;
                }
            }
        }

        internal static VectorNd MedianOfSample(int axis, IEnumerable<VectorNd> vectors)
        {
            // Creates a new random source on every call.
            MailBoxRandom random = new MailBoxRandom();
            if (SeqModule.IsEmpty<VectorNd>(vectors))
            {
                throw new ArgumentException("Sequence can't be empty");
            }
            VectorNd[] vectorsArr = SeqModule.ToArray<VectorNd>(vectors);
            VectorNd[] sample;
            // Three or fewer vectors are used whole, with no random draw.
            if (3 >= vectorsArr.Length)
            {
                sample = vectorsArr;
            }
            else
            {
                sample = RandomSelect<VectorNd>(random, vectorsArr, Array.Empty<VectorNd>(), 3);
            }
            // Only a full sample of three gets a median. One or two vectors return the first one,
            // e.g. two vectors give vectorsArr[0].
            if (sample.Length == 3)
            {
                return MedianOfThree<VectorNd>(new KdTreeFunctions.AxisLessThan(axis), sample[0], sample[1], sample[2]);
            }
            return sample[0];
        }
    }
}
