using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib

{
    /// <summary>
    /// Tools for correlating a function or data with another function or data.
    /// </summary>
    public static class Correlation
    {
        /// <summary>
        /// Get an index of an array and return the zero if the index is out of bounds.
        /// </summary>
        static internal double ElementOrZero(double[] array, int i)
        {
            // Out-of-range indices act as zero padding, so shifted kernels never throw.
            if (i >= 0 && i < array.Length)
            {
                return array[i];
            }
            else
            {
                return 0.0;
            }
        }

        // get an element in the array indexed by a - n.
        // a - n has the name "by" because functionally it represents a shift by n in the array
        static internal FSharpFunc<int, double> CreateKernelAccessor(int by, double[] array)
        {
            // The kernel is read at i - by, so function index i pairs with kernel index i - n.
            return FuncConvert.FromFunc((int i) => Correlation.ElementOrZero(array, i - by));
        }

        /// <summary>
        /// Cross correlate a function against a kernal from point n to inf.
        /// Truncate the cross correlation at 0 if n &lt; 0.
        /// </summary>
        /// <returns>
        /// a0 * k0 + a1*k1, ..., an*kn
        /// </returns>
        static public double crossCorrelation(double[] functionAsArray, double[] kernalAsArray, int n)
        {
            // The range starts at max(n, 0) and ends at the last function index. An empty function
            // array gives an empty range and a result of 0.
            var indices = SeqModule.ToList(Operators.CreateSequence(Operators.OperatorIntrinsics.RangeInt32((n < 0) ? 0 : n, 1, functionAsArray.Length - 1)));
            // Example: function [1, 2, 3], kernel [4, 5] and n = 1 give 2*4 + 3*5 = 23.
            FSharpFunc<int, double> mapping = FuncConvert.FromFunc((int i) => functionAsArray[i] * Correlation.CreateKernelAccessor(n, kernalAsArray).Invoke(i));
            var products = ListModule.Map(mapping, indices);

            // A null TailOrNull marks the empty list.
            if (products.TailOrNull is null)
            {
                return 0.0;
            }
            else
            {
                double sum = 0.0;
                FSharpList<double> tail = products;

                // The terminal empty node has a null tail, so the loop adds every element exactly
                // once.
                while (!(tail.TailOrNull is null))
                {
                    double product = tail.HeadOrDefault;
                    sum += product;
                    tail = tail.TailOrNull;
                }
                return sum;
            }
        }
    }
}
