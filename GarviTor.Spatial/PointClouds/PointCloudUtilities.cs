using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.PointClouds
{
	public static class PointCloudUtilities
	{
		/// <summary>
		/// Replaces the points with new points moved by a rigid transformation matrix.
		/// </summary>
		public static void TransformBy(ref List<GeoXYZDataPoint> points, Matrix<double> transformationMatrix)
		{
			var m = transformationMatrix;
			var transformed = new List<GeoXYZDataPoint>(points.Count);
			foreach (var p in points)
			{
				transformed.Add(new GeoXYZDataPoint(
					m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
					m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
					m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]));
			}
			points = transformed;
		}

		/// <summary>
		/// Adds (dx, dy, dz) to the first count points.
		/// </summary>
		public static void InPlaceTranslateBy(double[] xValues, double[] yValues, double[] zValues, int count, double dx, double dy, double dz)
		{
			for (int i = 0; i < count; i++)
			{
				xValues[i] += dx;
				yValues[i] += dy;
				zValues[i] += dz;
			}
		}

		/// <summary>
		/// Adds (dx, dy, dz) to the first count points listed in indices.
		/// </summary>
		public static void InPlaceTranslateBy(double[] xValues, double[] yValues, double[] zValues, int[] indices, int count, double dx, double dy, double dz)
		{
			for (int i = 0; i < count; i++)
			{
				xValues[indices[i]] += dx;
				yValues[indices[i]] += dy;
				zValues[indices[i]] += dz;
			}
		}
	}
}
