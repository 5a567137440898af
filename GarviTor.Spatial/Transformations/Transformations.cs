using System;
using System.Globalization;
using System.Numerics;
using GarviTor.Spatial.DataStructures;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.Transformations
{
	/// <summary>
	/// 4x4 homogeneous rigid transformation matrices: rotation in the upper 3x3, translation in
	/// column 3.
	/// </summary>
	public static class Transformations
	{
		public static Matrix<double> IdentityTransform => Matrix<double>.Build.DenseIdentity(4);

		/// <summary>
		/// A translation by (x, y, z).
		/// </summary>
		public static Matrix<double> CreateTransformationMatrix(double x, double y, double z)
		{
			var matrix = IdentityTransform;
			matrix[0, 3] = x;
			matrix[1, 3] = y;
			matrix[2, 3] = z;
			return matrix;
		}

		/// <summary>
		/// The rotation of the (not necessarily normalised) quaternion followed by a translation.
		/// </summary>
		public static Matrix<double> CreateTransformationMatrix(double qw, double qx, double qy, double qz, double x, double y, double z)
		{
			double norm = Math.Sqrt(qw * qw + qx * qx + qy * qy + qz * qz);
			double w = qw / norm, a = qx / norm, b = qy / norm, c = qz / norm;
			return Matrix<double>.Build.DenseOfArray(new double[,]
			{
				{ 1 - 2 * (b * b + c * c), 2 * (a * b - c * w), 2 * (a * c + b * w), x },
				{ 2 * (a * b + c * w), 1 - 2 * (a * a + c * c), 2 * (b * c - a * w), y },
				{ 2 * (a * c - b * w), 2 * (b * c + a * w), 1 - 2 * (a * a + b * b), z },
				{ 0, 0, 0, 1 },
			});
		}

		/// <summary>
		/// The pose as a transformation from its own frame: its rotation (quaternion, else roll,
		/// pitch and heading, else none) and its position.
		/// </summary>
		public static Matrix<double> CreateTransformationMatrix(this PoseData pose)
		{
			if (pose.QW.HasValue && pose.QX.HasValue && pose.QY.HasValue && pose.QZ.HasValue)
				return CreateTransformationMatrix(pose.QW.Value, pose.QX.Value, pose.QY.Value, pose.QZ.Value, pose.X, pose.Y, pose.Z);
			if (pose.Roll.HasValue && pose.Pitch.HasValue && pose.Heading.HasValue)
			{
				Quaternion q = PoseData.QuaternionFromRPH(pose.Roll.Value, pose.Pitch.Value, pose.Heading.Value);
				return CreateTransformationMatrix(q.W, q.X, q.Y, q.Z, pose.X, pose.Y, pose.Z);
			}
			return CreateTransformationMatrix(pose.X, pose.Y, pose.Z);
		}

		/// <summary>
		/// The transformation into the pose's own frame (the inverse of CreateTransformationMatrix).
		/// </summary>
		public static Matrix<double> CreateInvertedTransformationMatrix(PoseData pose)
		{
			var matrix = CreateTransformationMatrix(pose);
			var rotationTransposed = matrix.SubMatrix(0, 3, 0, 3).Transpose();
			var translation = -(rotationTransposed * matrix.SubMatrix(0, 3, 3, 1));
			var inverse = IdentityTransform;
			inverse.SetSubMatrix(0, 0, rotationTransposed);
			inverse.SetSubMatrix(0, 3, translation);
			return inverse;
		}

		/// <summary>
		/// A matrix from its 16 values (or the top 12 rows' values) in row order.
		/// </summary>
		public static Matrix<double> ToTransformationMatrixFromRowMajor(this double[] values)
		{
			if (values == null || (values.Length != 16 && values.Length != 12))
				throw new ArgumentException("A transformation matrix needs 12 or 16 values in row order");
			var matrix = IdentityTransform;
			for (int i = 0; i < values.Length; i++)
				matrix[i / 4, i % 4] = values[i];
			return matrix;
		}

		public static bool IsValidSizeMatrix(Matrix<double> matrix)
		{
			return matrix.RowCount == 4 && matrix.ColumnCount == 4;
		}

		public static GeoXYZDataPoint TranslationFromTransformationMatrix(Matrix<double> matrix)
		{
			return new GeoXYZDataPoint(matrix[0, 3], matrix[1, 3], matrix[2, 3]);
		}

		/// <summary>
		/// Reports the matrix one row per line, each row formatted with rowFormat ({0}-{3}),
		/// after a line naming it.
		/// </summary>
		public static void DisplayTransformationMatrix(Matrix<double> matrix, Action<string> display, string rowFormat, string name)
		{
			if (display == null)
				return;
			display($"{name} transformation matrix:");
			for (int row = 0; row < matrix.RowCount; row++)
				display(string.Format(CultureInfo.InvariantCulture, rowFormat, matrix[row, 0], matrix[row, 1], matrix[row, 2], matrix[row, 3]));
		}
	}
}
