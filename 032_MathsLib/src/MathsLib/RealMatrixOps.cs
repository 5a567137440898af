using LocalisationLib;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;
using System;
using System.Linq;

namespace MathsLib
{
    /// <summary>
    /// Every operation here accepts only the MathNet-backed case of realmatrix and throws for any
    /// other case, so callers must build matrices through NewMathNetNumericsMatrix.
    /// </summary>
    internal static partial class RealMatrixOps
    {
        /// <summary>Returns the row count of a matrix.</summary>
        /// <param name="matrix">The matrix to analyse.</param>
        /// <returns>The integer representing the row count of the matrix.</returns>
        internal static int rows(realmatrix matrix)
        {
            // A non-MathNet matrix is rejected before the row count is read, so the other methods
            // that call this inherit the same rejection.
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            return mathNet.item.RowCount;
        }

        /// <summary>Returns the column count of a matrix.</summary>
        /// <param name="matrix">The matrix to analyse.</param>
        /// <returns>The integer representing the column count of the matrix.</returns>
        internal static int columns(realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            return mathNet.item.ColumnCount;
        }

        /// <summary>Returns the determinant of a matrix.</summary>
        /// <param name="matrix">The matrix to use for the determinant calculation.</param>
        internal static double determinant(realmatrix matrix)
        {
            // The squareness check runs before the type check, so a non-MathNet matrix still fails
            // inside RowCount with LMathsException rather than with the not-square error.
            if (rows(matrix) != columns(matrix))
                throw new InvalidOperationException(Mathematics.MATRIX_NOT_SQUARE);
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            return mathNet.item.Determinant();
        }

        //matrix addition
        /// <summary>Performs the addition operation of two matrices.</summary>
        /// <param name="matrixA">The first matrix.</param>
        /// <param name="matrixB">The second matrix.</param>
        internal static realmatrix addMatrix(realmatrix matrixA, realmatrix matrixB)
        {
            // Both dimensions must match exactly: a 2x3 plus a 3x2 matrix fails even though the
            // element counts agree.
            if (!(rows(matrixA) == rows(matrixB) && columns(matrixA) == columns(matrixB)))
                throw new ArgumentException(Mathematics.MATRIX_SIZE_MUST_MATCH);
            // Both operands must be MathNet-backed to reach the arithmetic, and the sum is wrapped
            // in a new realmatrix, so neither input is modified.
            if (matrixA is realmatrix.MathNetNumericsMatrix mathNetA && matrixB is realmatrix.MathNetNumericsMatrix mathNetB)
                return realmatrix.NewMathNetNumericsMatrix(mathNetA.item + mathNetB.item); //outcome matches type switch
            // Any other pairing of cases reaches NotSupportedException instead.
            if (!(matrixA is realmatrix.MathNetNumericsMatrix) && !(matrixB is realmatrix.MathNetNumericsMatrix))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            throw new NotSupportedException();
        }

        //matrix subtraction
        /// <summary>Performs the subtraction operation of two matrices.</summary>
        /// <param name="matrixA">The first matrix.</param>
        /// <param name="matrixB">The second matrix.</param>
        internal static realmatrix subtractMatrix(realmatrix matrixA, realmatrix matrixB)
        {
            // The same size rule as addition applies, and the result is a new matrix computed as
            // matrixA minus matrixB, so operand order matters.
            if (!(rows(matrixA) == rows(matrixB) && columns(matrixA) == columns(matrixB)))
                throw new ArgumentException(Mathematics.MATRIX_SIZE_MUST_MATCH);
            if (matrixA is realmatrix.MathNetNumericsMatrix mathNetA && matrixB is realmatrix.MathNetNumericsMatrix mathNetB)
                return realmatrix.NewMathNetNumericsMatrix(mathNetA.item - mathNetB.item); //outcome matches type switch
            if (!(matrixA is realmatrix.MathNetNumericsMatrix) && !(matrixB is realmatrix.MathNetNumericsMatrix))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            throw new NotSupportedException();
        }

        //matrix multiplication
        /// <summary>Performs the multiplication operation of two matrices.</summary>
        /// <remarks>In order to multiply matrixA by matrixB, the column count of matrixA must be equal to the row count of matrixB.</remarks>
        /// <param name="matrixA">The first matrix.</param>
        /// <param name="matrixB">The second matrix.</param>
        internal static realmatrix multiplyMatrix(realmatrix matrixA, realmatrix matrixB) //matrixA * matrixB
        {
            // The inner dimensions must agree. For example, a 2x3 times a 3x4 gives a 2x4 result,
            // while a 2x3 times a 2x3 throws.
            if (columns(matrixA) != rows(matrixB))
                throw new ArgumentException(Mathematics.MATRIX_COLUMNS_MUST_EQUAL_VECTOR_LENGTH);
            if (matrixA is realmatrix.MathNetNumericsMatrix mathNetA && matrixB is realmatrix.MathNetNumericsMatrix mathNetB)
                return realmatrix.NewMathNetNumericsMatrix(mathNetA.item * mathNetB.item); //outcome matches type switch
            if (!(matrixA is realmatrix.MathNetNumericsMatrix) && !(matrixB is realmatrix.MathNetNumericsMatrix))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            throw new NotSupportedException();
        }

        //matrix-scalar multiplication
        /// <summary>Performs the multiplication operation of a matrix and a scalar.</summary>
        /// <param name="scalar">The coefficient value.</param>
        /// <param name="matrix">The matrix.</param>
        internal static realmatrix multiplyScalar(double scalar, realmatrix matrix)
        {
            // The scalar scales every element, and the product is returned as a new matrix.
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            return realmatrix.NewMathNetNumericsMatrix(mathNet.item * scalar);
        }

        // matrix-vector3d multiplication
        /// <summary>Multiplies a Vector3d by a matrix resulting in a Vector3d.</summary>
        /// <remarks>This is the same as the vector premultiplied by the transpose of the matrix.</remarks>
        /// <param name="vec">The vector.</param>
        /// <param name="matrix">The 3x3 matrix to multiply by.</param>
        internal static Vector3d multiplyVector3d(Vector3d vec, realmatrix matrix)
        {
            // Only the column count is checked, so the matrix may have more than three rows. The
            // result is still read from just its first three entries.
            if (columns(matrix) != 3)
                throw new ArgumentException(Mathematics.MATRIX_NOT_3COLS);
            // A non-MathNet matrix throws NotSupportedException here, unlike the LMathsException
            // used by the arithmetic methods.
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new NotSupportedException();
            // This computes matrix times the column vector (x, y, z).
            var result = mathNet.item.Multiply(Vector<double>.Build.DenseOfArray(new[] { vec.XComponent, vec.YComponent, vec.ZComponent }));
            return new Vector3d(result[0], result[1], result[2]);
        }

        // matrix (right) - vector multiplication
        /// <summary>Multiplies a N-length array by a matrix to produce an N-length array.</summary>
        /// <param name="vec">The array.</param>
        /// <param name="matrix">The NxN matrix to multiply by.</param>
        /// <returns>The array after multiplication.</returns>
        internal static double[] multiplyArray(double[] vec, realmatrix matrix)
        {
            // This computes matrix times vec, so the returned array has one entry per matrix row,
            // not per column.
            if (columns(matrix) != vec.Length)
                throw new ArgumentException(Mathematics.MATRIX_COLUMNS_MUST_EQUAL_VECTOR_LENGTH);
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new NotSupportedException();
            return mathNet.item.Multiply(Vector<double>.Build.DenseOfArray(vec)).ToArray();
        }

        // matrix (left) - vector multiplication
        /// <summary>Premultiplies a N-length row vector, represented as an array, by a matrix to produce an N-length column vector.</summary>
        /// <param name="vec">The vector to premultiply by, represented as an array.</param>
        /// <param name="matrix">The matrix to premultiply by.</param>
        /// <returns>The array after multiplication.</returns>
        internal static double[] preMultiplyArray(double[] vec, realmatrix matrix)
        {
            // Left multiplication treats vec as a row vector: a 1xR vector times an RxC matrix
            // gives C entries.
            if (rows(matrix) != vec.Length)
                throw new ArgumentException(Mathematics.MATRIX_ROWS_MUST_EQUAL_VECTOR_LENGTH);
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new NotSupportedException();
            return mathNet.item.LeftMultiply(Vector<double>.Build.DenseOfArray(vec)).ToArray();
        }

        // matrix transposition
        /// <summary>Performs the transpostion operation on a matrix.  Rows become columns, columns become rows.</summary>
        /// <param name="matrix">The matrix to transpose.</param>
        internal static realmatrix tranpose(realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // The transpose is a new matrix: an RxC input gives a CxR result.
            return realmatrix.NewMathNetNumericsMatrix(mathNet.item.Transpose());
        }

        //singular value decomposition
        /// <summary>Performs the singular value decomposition operation on a matrix.</summary>
        /// <param name="matrix">The matrix to perform the decomposition on.</param>
        internal static Svd svd(realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // Passing true asks the library to compute the singular vectors as well as the values,
            // so U and VT are available alongside W.
            var result = mathNet.item.Svd(true);
            // W is the singular values as a diagonal matrix, and VT is already transposed, so the
            // original matrix equals U * W * VT.
            return new Svd(realmatrix.NewMathNetNumericsMatrix(result.U), realmatrix.NewMathNetNumericsMatrix(result.W), realmatrix.NewMathNetNumericsMatrix(result.VT));
        }

        /// <summary>
        /// Returns real eigenvalues when the input is symmetric and complex ones otherwise. In both
        /// cases the eigenvectors are returned as a matrix.
        /// </summary>
        internal static EigenDecomposition eigen(realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // With Symmetricity.Unknown, the library decides for itself which algorithm to use.
            var result = mathNet.item.Evd(Symmetricity.Unknown);

            // A symmetric real matrix has real eigenvalues, so only the real parts are kept and
            // the imaginary parts are dropped.
            if (mathNet.item.IsSymmetric())
            {
                var eigenArray = result.EigenValues.ToArray();
                var values = new double[eigenArray.Length];
                for (int i = 0; i < values.Length; i++) values[i] = eigenArray[i].Real;
                return new EigenDecomposition(EigenValues.NewRealEigenvalues(values), realmatrix.NewMathNetNumericsMatrix(result.EigenVectors));
            }
            else
            {
                return new EigenDecomposition(EigenValues.NewComplexEigenvalues(result.EigenValues.ToArray()), realmatrix.NewMathNetNumericsMatrix(result.EigenVectors));
            }
        }

        /// <summary>
        /// Thin QR: for an MxN input with M &gt;= N, Q is MxN and R is NxN, rather than the full
        /// MxM Q.
        /// </summary>
        internal static QrFactors qr(realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // The library's thin factorisation is used here.
            var result = mathNet.item.QR(QRMethod.Thin);
            return new QrFactors(realmatrix.NewMathNetNumericsMatrix(result.Q), realmatrix.NewMathNetNumericsMatrix(result.R));
        }

        //linear solving
        /// <summary>Attempts to solve an equation of the form mx=v for x, where m is the matrix, x is the unknown vector, and v is the vector of the vectors N components.</summary>
        /// <param name="vecN">The vector v of size n.</param>
        /// <param name="matrix">The matrix m of size nxn.</param>
        internal static double[] linearSolve(VectorNd vecN, realmatrix matrix)
        {
            // No size or squareness check is made here, so any dimension mismatch is left to the
            // library's Solve.
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // The components of vecN are copied into a dense vector, and the solution has one
            // entry per matrix column.
            var result = mathNet.item.Solve(Vector<double>.Build.Dense(vecN.components));
            return result.ToArray();
        }

        /// <summary>Returns an array of the diagonal elements of the matrix.</summary>
        /// <param name="matrix">The matrix to return the diagonals of.</param>
        internal static double[] diagonalElements(realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // For a non-square matrix this returns min(rows, columns) values.
            return mathNet.item.Diagonal().ToArray();
        }

        /// <summary>Returns the value of a matrix at element(row,col), equivalent to matrix(row,col)</summary>
        /// <param name="row">The row index.</param>
        /// <param name="col">The column index.</param>
        /// <param name="matrix">The matrix.</param>
        internal static double getElement(int row, int col, realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // Indices are zero-based, and any out-of-range index is left to the library's indexer.
            return mathNet.item[row, col];
        }

        /// <summary>Sets the value of a matrix at element(row,col).</summary>
        /// <param name="row">The row index.</param>
        /// <param name="col">The column index.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="matrix">The matrix.</param>
        internal static void setElement(int row, int col, double value, realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new LMathsException("ILNumerics is not referenced and enabled in this build.  Use alternative maths provider.");
            // This writes into the wrapped matrix in place, so every holder of this realmatrix
            // sees the change.
            mathNet.item[row, col] = value;
        }

        /// <summary>Gets the column vector at index col.</summary>
        /// <param name="col">The column index.</param>
        /// <param name="matrix">The matrix.</param>
        internal static double[] columnVector(int col, realmatrix matrix)
        {
            // This throws NotSupportedException rather than LMathsException for non-MathNet
            // matrices.
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new NotSupportedException();
            return mathNet.item.Column(col).ToArray();
        }

        /// <summary>Gets the row vector at index row.</summary>
        /// <param name="row">The row index.</param>
        /// <param name="matrix">The matrix.</param>
        internal static double[] rowVector(int row, realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new NotSupportedException();
            return mathNet.item.Row(row).ToArray();
        }

        ///<summary>Returns true if all values in the matrix are finite.</summary>
        ///<param name="matrix">The matrix to test.</param>
        internal static bool isFinite(realmatrix matrix)
        {
            if (!(matrix is realmatrix.MathNetNumericsMatrix mathNet))
                throw new NotSupportedException();
            // Enumerate visits every stored element. For an empty matrix, All returns true.
            return mathNet.item.Enumerate().All(IsFiniteValue);
        }

        private static bool IsFiniteValue(double v)
        {
            // This rejects NaN and both infinities, so double.MaxValue still counts as finite.
            return !double.IsInfinity(v) && !double.IsNaN(v);
        }

        ///<summary>Returns a tri-diagonal matrix.</summary>
        ///<param name="diags">The diagonal vector.</param>
        ///<param name="upper">The upper diagonal.</param>
        ///<param name="lower">The lower diagonal.</param>
        internal static realmatrix initTriDiagonal(double[] diags, double[] upper, double[] lower)
        {
            // Both off-diagonals must be exactly one shorter than the main diagonal. For example,
            // 3 diagonal values need 2 upper and 2 lower values and give a 3x3 matrix.
            if (diags.Length != (upper.Length + 1) || diags.Length != (lower.Length + 1))
                throw new InvalidOperationException();
            // Cells that are not set below stay zero.
            var mat = Matrix<double>.Build.DenseOfDiagonalArray(diags);
            // upper[i] goes to (i, i+1), just right of the diagonal, and lower[i] goes to (i+1,
            // i), just below it.
            for (int i = 0; i < upper.Length; i++) mat[i, i + 1] = upper[i];
            for (int i = 0; i < lower.Length; i++) mat[i + 1, i] = lower[i];
            return realmatrix.NewMathNetNumericsMatrix(mat);
        }
    }
}
