using MathsLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace UtilitiesLib.Extensions
{
    /// <summary>
    /// Extension class that provies addional functionality to the <see cref="RealMatrix"/> type.
    /// </summary>
    public static class RealMatrixExtensions
    {
        /// <summary>
        /// Converts this 4x4 <see cref="RealMatrix"/> into a <see cref="Matrix4x4"/>.
        /// </summary>
        /// <param name="matrix">The matrix to convert.</param>
        public static Matrix4x4 ToMatrix4x4(this RealMatrix matrix)
        {
            // Null or non-4x4 input gives the all-zero default Matrix4x4, not the identity. The
            // constructor takes M11 to M44 row by row, so [i, j] maps to M(i+1)(j+1) with no
            // transpose. Values are narrowed to float.
            if (matrix == null || matrix.Rows != 4 || matrix.Columns != 4)
                return default;

            //https://learn.microsoft.com/en-us/dotnet/api/system.numerics.matrix4x4.-ctor?view=net-5.0#System_Numerics_Matrix4x4__ctor_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_System_Single_
            return new Matrix4x4(
                (float)matrix[0, 0], (float)matrix[0, 1], (float)matrix[0, 2], (float)matrix[0, 3],
                (float)matrix[1, 0], (float)matrix[1, 1], (float)matrix[1, 2], (float)matrix[1, 3],
                (float)matrix[2, 0], (float)matrix[2, 1], (float)matrix[2, 2], (float)matrix[2, 3],
                (float)matrix[3, 0], (float)matrix[3, 1], (float)matrix[3, 2], (float)matrix[3, 3]);
        }

        /// <summary>
        /// Converts this <see cref="RealMatrix"/> into a 4x4 homogenous transformation matrix.
        /// <br></br>Any values not set by this matrix will be filled from <see cref="RealMatrix.CreateIdentity"/>
        /// </summary>
        /// <param name="matrix">The matrix to convert.</param>
        public static RealMatrix ToTransformationMatrix(this RealMatrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            // Only a 3x3 is accepted. The result keeps the last row and column of the identity,
            // which gives zero translation.
            if (matrix.Rows != 3 || !matrix.IsSquare)
                throw new ArgumentException(nameof(matrix));

            RealMatrix homogenousTransformationMatrix = RealMatrix.CreateIdentity(4);

            //First row
            homogenousTransformationMatrix[0, 0] = matrix[0, 0];
            homogenousTransformationMatrix[0, 1] = matrix[0, 1];
            homogenousTransformationMatrix[0, 2] = matrix[0, 2];

            //Row two
            homogenousTransformationMatrix[1, 0] = matrix[1, 0];
            homogenousTransformationMatrix[1, 1] = matrix[1, 1];
            homogenousTransformationMatrix[1, 2] = matrix[1, 2];

            //Row three
            homogenousTransformationMatrix[2, 0] = matrix[2, 0];
            homogenousTransformationMatrix[2, 1] = matrix[2, 1];
            homogenousTransformationMatrix[2, 2] = matrix[2, 2];
            return homogenousTransformationMatrix;
        }

        /// <summary>
        /// Calculates the frobenious norm of this <see cref="RealMatrix"/>. 
        /// <br></br>
        /// The Frobenius norm is a matrix norm of an m-by-n matrix A defined as the square root of the sum 
        /// of the absolute squares of its elements.
        /// <br></br>
        /// see: https://en.wikipedia.org/wiki/Matrix_norm#Frobenius_norm
        /// </summary>
        /// <param name="matrix">The matrix to calculate the norm on.</param>
        public static double FrobeniusNorm(this RealMatrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            double runningSum = 0.0;
            for (int i = 0; i < matrix.Columns; i++)
            {
                for (int j = 0; j < matrix.Rows; j++)
                {
                    // This sums the squares of every entry. [[3, 0], [0, 4]] gives sqrt(9 + 16) =
                    // 5, and an empty matrix gives 0.
                    runningSum += matrix[j, i] * matrix[j, i];
                }
            }
            return Math.Sqrt(runningSum);
        }

        /// <summary>
        /// Returns true or false based on whether or not this matrix is a valid rotation matrix.
        /// </summary>
        /// <param name="matrix">The matrix to interrogate.</param>
        public static bool IsRotationMatrix(this RealMatrix matrix)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            if (matrix.Columns != 3 && matrix.Rows != 3)
                throw new InvalidOperationException("matrix must be 3x3");

            //Rotaion matrix only works on square matricies.
            if (!matrix.IsSquare)
                return false;

            // A rotation is orthogonal, so R^T * R must equal the identity within 1e-6 on the
            // Frobenius norm. The determinant is not tested, so diag(1, 1, -1) also returns true.
            RealMatrix rt = matrix.Transpose * matrix;
            return RealMatrixExtensions.FrobeniusNorm(RealMatrix.CreateIdentity(matrix.Columns) - rt) < 1e-6;
        }

        /// <summary>
        /// Converts this 3x3 row-major-order rotation matrix and converts it into euler angles.
        /// </summary>
        /// <param name="matrix">The matrix to convert to euler angles.</param>
        /// <param name="roll">The roll about the X axis.</param>
        /// <param name="pitch">The pitch about the Y axis.</param>
        /// <param name="heading">The heading about the Z axis.</param>
        /// <returns>true or false if euler angles can be calculated.</returns>
        public static bool RoatationMatrixToEulerAngles(this RealMatrix matrix, out Angle roll, out Angle pitch, out Angle heading)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            if (matrix.Columns != 3 && matrix.Rows != 3)
                throw new InvalidOperationException("matrix must be 3x3");

            ////check https://www.learnopencv.com/rotation-matrix-to-euler-angles/
            var sy = Math.Sqrt(matrix[0, 0] * matrix[0, 0] + matrix[1, 0] * matrix[1, 0]);
            // sy is cos(pitch) for R = Rz(heading) * Ry(pitch) * Rx(roll). Below 1e-6, pitch is
            // near ±90 degrees, where roll and heading cannot be told apart.
            var isSingular = sy < 1e-6;

            if (!isSingular)
            {
                // Atan2 gives radians. Since sy is never negative, pitch stays within [-pi/2,
                // pi/2], and roll and heading stay within (-pi, pi].
                roll = Math.Atan2(matrix[2, 1], matrix[2, 2]);
                pitch = Math.Atan2(-matrix[2, 0], sy);
                heading = Math.Atan2(matrix[1, 0], matrix[0, 0]);
            }
            else
            {
                // Heading is fixed at 0 and the whole remaining rotation goes into roll. Roll is
                // read from other entries because [2, 1] and [2, 2] vanish here.
                roll = Math.Atan2(-matrix[1, 2], matrix[1, 1]);
                pitch = Math.Atan2(-matrix[2, 0], sy);
                heading = 0;
            }
            // Both branches produce angles, so this always returns true.
            return true;
        }

        /// <summary>
        /// Converts this 4x4 row-major-order homogenous transformation matrix into
        /// 3 euler angles and a translation vector.
        /// </summary>
        /// <param name="matrix">The matrix to convert.</param>
        /// <param name="roll">The roll about the X axis.</param>
        /// <param name="pitch">The pitch about the Y axis.</param>
        /// <param name="heading">The heading about the Z axis.</param>
        /// <param name="translation">The translation in 3D.</param>
        /// <returns>true or false if euler angles can be calculated.</returns>
        public static bool TransformationMatrixToEulerAngles(this RealMatrix matrix, out Angle roll, out Angle pitch, out Angle heading, out Vector3d translation)
        {
            if (matrix == null)
                throw new ArgumentNullException(nameof(matrix));

            if (matrix.Columns != 4 && matrix.Rows != 4)
                throw new InvalidOperationException("matrix must be 4x4");

            // Translation comes from the last column, the column-vector layout that
            // TidyLastRowIn4x4 also assumes.
            translation = new Vector3d(matrix[0, 3], matrix[1, 3], matrix[2, 3]);

            //We only need to work with the rotation matrix
            RealMatrix rotationMatrix = RealMatrix.CreateIdentity(3);
            // This copies the upper-left 3x3, and every identity entry is overwritten.
            rotationMatrix[0, 0] = matrix[0, 0];
            rotationMatrix[0, 1] = matrix[0, 1];
            rotationMatrix[0, 2] = matrix[0, 2];

            rotationMatrix[1, 0] = matrix[1, 0];
            rotationMatrix[1, 1] = matrix[1, 1];
            rotationMatrix[1, 2] = matrix[1, 2];

            rotationMatrix[2, 0] = matrix[2, 0];
            rotationMatrix[2, 1] = matrix[2, 1];
            rotationMatrix[2, 2] = matrix[2, 2];

            // The result follows the inner call, which returns true whenever it does not throw.
            if (!RoatationMatrixToEulerAngles(rotationMatrix, out roll, out pitch, out heading))
                return false;
            return true;
        }

        /// <summary>
        /// Calculates a new matrix from the mean of the supplied matrices.
        /// </summary>
        /// <param name="matrices">The <see cref="IEnumerable{T}"/> of <see cref="RealMatrix"/> to mean.</param>
        public static RealMatrix Mean(this IEnumerable<RealMatrix> matrices)
        {
            if (matrices == null)
                throw new ArgumentNullException(nameof(matrices));

            // The sequence is enumerated several times (Any, First, foreach, Count), so a lazy
            // query reruns each time.
            if (!matrices.Any())
                throw new InvalidOperationException("There must be at least 1 matrix");

            // The size comes from the first matrix, and the others are expected to match it.
            RealMatrix result = RealMatrix.CreateZeros(matrices.First().Rows, matrices.First().Columns);
            foreach (RealMatrix m in matrices)
            {
                result += m;
            }
            // This is an element-wise mean: entries 2 and 4 at one position give 3. A mean of
            // rotation matrices is in general not itself a rotation.
            result *= (1.0 / matrices.Count());
            return result;
        }

        /// <summary>
        /// Returns a string version of the matrix in row major order with a custom
        /// row and column delimiter.
        /// </summary>
        /// <param name="matrix">The matrix to convert to string.</param>
        /// <param name="columnDelimiter">The character(s) to delimit between column entries.</param>
        /// <param name="rowDelimiter">The character(s) to delimit between rows.</param>
        public static string ToStringRowMajorOrder(this RealMatrix matrix, string columnDelimiter = ",", string rowDelimiter = ";")
        {
            string[] rowStrings = new string[matrix.Rows];
            for (int i = 0; i < matrix.Rows; i++)
            {
                string[] columnStrings = new string[matrix.Columns];
                for (int j = 0; j < matrix.Columns; j++)
                {
                    // The invariant culture keeps '.' as the decimal separator in any locale. With
                    // the default delimiters a 2x2 identity gives "1,0;0,1".
                    columnStrings[j] = matrix[i, j].ToString(CultureInfo.InvariantCulture);
                }
                rowStrings[i] = String.Join(columnDelimiter, columnStrings);
            }
            return String.Join(rowDelimiter, rowStrings);
        }

        /// <summary>
        /// Tidies a 4x4 matrix so that it has no unwanted garbage sent to meshlab. This
        /// also nulls out the bottom row for meshlab
        /// </summary>
        /// <param name="matrix">The 4x4 matrix to tidy.</param>
        public static RealMatrix TidyLastRowIn4x4(this RealMatrix matrix)
        {
            // This mutates the given matrix in place and returns the same instance. The bottom row
            // is forced to 0 0 0 1 so that leftover values there are not passed on.
            matrix[3, 0] = matrix[3, 1] = matrix[3, 2] = 0.0d;
            matrix[3, 3] = 1.0d;
            return matrix;
        }
    }
}
