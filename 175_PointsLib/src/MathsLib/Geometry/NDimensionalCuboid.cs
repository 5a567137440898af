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
        /// <summary>
        /// Each coordinate becomes a zero-width interval [x, x], giving a degenerate box that
        /// contains only vec.
        /// </summary>
        public static NDimensionalCuboid Singleton(VectorNd vec)
        {
            double[] a = SeqModule.ToArray(vec.Elements);
            if (a == null)
            {
                throw new ArgumentNullException("array");
            }
            // The cuboid has the same dimension as vec, so an empty vector gives a
            // zero-dimensional cuboid.
            Interval[] array = new Interval[a.Length];
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new Interval(a[i], a[i]);
            }
            return new NDimensionalCuboid(array);
        }

    }

}
