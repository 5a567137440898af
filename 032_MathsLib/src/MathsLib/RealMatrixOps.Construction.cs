using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace MathsLib
{
    // Matrix construction from column vectors, beside the other operations in RealMatrixOps.cs.
    internal static partial class RealMatrixOps
    {
        /// <summary>
        /// Builds a matrix whose columns are the given arrays, in order; all must have the same length.
        /// </summary>
        internal static realmatrix ofColumnVectors(IEnumerable<double[]> columns)
        {
            return realmatrix.NewMathNetNumericsMatrix(Matrix<double>.Build.DenseOfColumnArrays(columns.ToArray()));
        }
    }
}
