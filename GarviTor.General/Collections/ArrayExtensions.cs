using System;

namespace GarviTor.General.Collections
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// A new array holding a copy of the values.
        /// </summary>
        public static double[] BlockCopyArray(this double[] source)
        {
            var copy = new double[source.Length];
            Buffer.BlockCopy(source, 0, copy, 0, source.Length * sizeof(double));
            return copy;
        }
    }
}
