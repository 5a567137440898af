/*
 * Builds a cuboid holding one point: each element of the vector becomes an interval of zero width,
 * so the cuboid has one interval per vector element, in the same order.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Collections;

namespace MathsLib.Geometry
{
    /// <summary>
    /// Representation of an n-dimensional Cuboid. Just an N dimensional product of intervals.
    /// </summary>
    [Serializable]
    public partial class NDimensionalCuboid
    {
        internal Interval[] intervalsArray;
        internal int dim;
        public static NDimensionalCuboid Singleton(VectorNd vec)
        {
            double[] coordinates = SeqModule.ToArray(vec.Elements);
            if (coordinates == null)
            {
                throw new ArgumentNullException("array");
            }
            Interval[] intervals = new Interval[coordinates.Length];
            for (int i = 0; i < intervals.Length; i++)
            {
                // Both ends are the same coordinate, so 2.5 gives the interval from 2.5 to 2.5.
                intervals[i] = new Interval(coordinates[i], coordinates[i]);
            }
            return new NDimensionalCuboid(intervals);
        }

    }

}
