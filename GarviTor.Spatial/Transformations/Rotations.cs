using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.Transformations
{
	public static class Rotations
	{
		/// <summary>
		/// The point turned about the Z axis by the angle whose cosine and sine are given; Z stays.
		/// </summary>
		public static GeoXYZDataPoint RotateXY(double cosOfAngle, double sinOfAngle, GeoXYZDataPoint point)
		{
			return new GeoXYZDataPoint(cosOfAngle * point.X - sinOfAngle * point.Y, sinOfAngle * point.X + cosOfAngle * point.Y, point.Z);
		}

		/// <summary>
		/// The points (x, y, z vectors) turned about the Z axis by angleRadians (anticlockwise seen from above).
		/// </summary>
		public static IEnumerable<Vector<double>> RotatePointsAroundZ(IEnumerable<Vector<double>> points, double angleRadians)
		{
			double c = System.Math.Cos(angleRadians), s = System.Math.Sin(angleRadians);
			return points.Select(p => Vector<double>.Build.DenseOfArray(new[] { c * p[0] - s * p[1], s * p[0] + c * p[1], p[2] }));
		}
	}
}
