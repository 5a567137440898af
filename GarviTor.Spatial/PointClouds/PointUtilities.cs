using System;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.PointClouds
{
	public static class PointUtilities
	{
		public static double Norm(this double x, double y, double z) => Math.Sqrt(x * x + y * y + z * z);

		public static double SqNorm(double x, double y, double z) => x * x + y * y + z * z;

		/// <summary>
		/// The point moved by a 4x4 rigid transformation matrix.
		/// </summary>
		public static void TransformBy(this double x, double y, double z, Matrix<double> m, out double tx, out double ty, out double tz)
		{
			tx = m[0, 0] * x + m[0, 1] * y + m[0, 2] * z + m[0, 3];
			ty = m[1, 0] * x + m[1, 1] * y + m[1, 2] * z + m[1, 3];
			tz = m[2, 0] * x + m[2, 1] * y + m[2, 2] * z + m[2, 3];
		}

		public static void TransformBy(Matrix<double> m, ref double x, ref double y, ref double z)
		{
			TransformBy(x, y, z, m, out x, out y, out z);
		}

		public static void InPlaceTransformBy(PointCloudPoint point, Matrix<double> m)
		{
			TransformBy(point.X, point.Y, point.Z, m, out var x, out var y, out var z);
			point.X = x;
			point.Y = y;
			point.Z = z;
		}

		/// <summary>
		/// The angle of a point from the +Z axis (0 straight up, pi straight down), from its Z
		/// value and its distance from the origin.
		/// </summary>
		public static MathNet.Spatial.Units.Angle CalculateTheta(this double z, double distance) =>
			MathNet.Spatial.Units.Angle.FromRadians(distance > 0 ? Math.Acos(Math.Clamp(z / distance, -1, 1)) : 0);

		/// <summary>
		/// The horizontal angle of a point, counter-clockwise from east (+X), from -pi to pi.
		/// </summary>
		public static MathNet.Spatial.Units.Angle CalculatePhiEastCounterClockwise(this double x, double y) =>
			MathNet.Spatial.Units.Angle.FromRadians(Math.Atan2(y, x));

		public static void TranslateBy(double x, double y, double z, Vector<double> translation, out double tx, out double ty, out double tz)
		{
			tx = x + translation[0];
			ty = y + translation[1];
			tz = z + translation[2];
		}
	}
}
