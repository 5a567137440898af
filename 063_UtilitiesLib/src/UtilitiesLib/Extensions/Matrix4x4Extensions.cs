using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension class that provies addional functionality to the <see cref="Matrix4x4"/> type.
    /// <br></br>
    /// This class assumes the matrix given to it is in row-major order.
    /// </summary>
    public static class Matrix4x4Extensions
    {
        /// <summary>
        /// Adds the given translation offset to the existing matrix.
        /// </summary>
        /// <param name="matrix">Matrix to add the translation too.</param>
        /// <param name="x">The translation shift in the x axis.</param>
        /// <param name="y">The translation shift in the y axis.</param>
        /// <param name="z">The translation shift in the z axis.</param>
        public static Matrix4x4 AddTranslation(this Matrix4x4 matrix, float x, float y, float z)
        {
            // The order matters. System.Numerics uses row vectors, so translation times matrix
            // moves points first and then applies matrix. The offset is therefore carried through
            // matrix's rotation and scale.
            return Matrix4x4.Multiply(Matrix4x4.CreateTranslation(x, y, z), matrix);
        }

        /// <summary>
        /// Returns a string built from this matrix into row major order.
        /// </summary>
        /// <param name="matrix">Matrix to convert to string.</param>
        /// <param name="delimiter">Delimiter to use between values.</param>
        public static string ToStringRowMajorOrder(this Matrix4x4 matrix, string delimiter)
        {
            List<float> matrixValues = new List<float>();

            //First column
            matrixValues.Add(matrix.M11);
            // Walking down the columns of a row-vector System.Numerics matrix lists the
            // column-vector form row by row. The translation M41, M42, M43 lands at positions 3, 7
            // and 11, counting from zero.
            matrixValues.Add(matrix.M21);
            matrixValues.Add(matrix.M31);
            matrixValues.Add(matrix.M41);

            //Second column
            matrixValues.Add(matrix.M12);
            matrixValues.Add(matrix.M22);
            matrixValues.Add(matrix.M32);
            matrixValues.Add(matrix.M42);

            //Third column
            matrixValues.Add(matrix.M13);
            matrixValues.Add(matrix.M23);
            matrixValues.Add(matrix.M33);
            matrixValues.Add(matrix.M43);

            //Fourth column
            matrixValues.Add(matrix.M14);
            matrixValues.Add(matrix.M24);
            matrixValues.Add(matrix.M34);
            matrixValues.Add(matrix.M44);

            // Floats are formatted with the current culture, so the decimal separator depends on
            // the machine's locale.
            return String.Join(delimiter, matrixValues);
        }
    }
}
