using MathNet.Numerics.LinearAlgebra;
using MathsLib;
using System;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension class that provies addional functionality to the <see cref="Matrix{T}"/> type
    /// using <see cref="double"/> as the <typeparamref name="T"/> type.
    /// <br></br>
    /// Assumes the matrix is defined in column major order as MathNet uses column major ordering
    /// by default where as the rest of the library uses row major order.
    /// </summary>
    public static class MathNetMatrixExtensions
    {
        /// <summary>
        /// Converts this <see cref="Matrix{T}"/> into a 4x4 <see cref="RealMatrix"/>.
        /// </summary>
        /// <param name="matrix">The matrix to convert.</param>
        public static RealMatrix ToTransformationMatrix(this Matrix<double> matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            // Only an exact 4x4 is accepted. The exception message is just the parameter name.
            if (matrix.ColumnCount != 4 || matrix.RowCount != 4)
                throw new ArgumentException(nameof(matrix));

            // Every entry is overwritten below, so starting from the identity only fixes the size.
            RealMatrix newMatrix = RealMatrix.CreateIdentity(4);

            //First row
            newMatrix[0, 0] = matrix[0, 0];
            // Both indexers are [row, column], so entries copy across one for one, whatever
            // storage order each type uses internally. Nothing is transposed.
            newMatrix[0, 1] = matrix[0, 1];
            newMatrix[0, 2] = matrix[0, 2];
            newMatrix[0, 3] = matrix[0, 3];

            //Row two
            newMatrix[1, 0] = matrix[1, 0];
            newMatrix[1, 1] = matrix[1, 1];
            newMatrix[1, 2] = matrix[1, 2];
            newMatrix[1, 3] = matrix[1, 3];

            //Row three
            newMatrix[2, 0] = matrix[2, 0];
            newMatrix[2, 1] = matrix[2, 1];
            newMatrix[2, 2] = matrix[2, 2];
            newMatrix[2, 3] = matrix[2, 3];

            //Row four
            newMatrix[3, 0] = matrix[3, 0];
            newMatrix[3, 1] = matrix[3, 1];
            newMatrix[3, 2] = matrix[3, 2];
            newMatrix[3, 3] = matrix[3, 3];
            return newMatrix;
        }
    }
}
