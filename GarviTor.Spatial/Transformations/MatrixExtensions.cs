using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.Transformations
{
	public static class MatrixExtensions
	{
		/// <summary>
		/// True if the matrix is square with ones on its diagonal and zeros elsewhere.
		/// </summary>
		public static bool IsIdentity(this Matrix<double> matrix)
		{
			return matrix.RowCount == matrix.ColumnCount && matrix.Equals(Matrix<double>.Build.DenseIdentity(matrix.RowCount));
		}
	}
}
