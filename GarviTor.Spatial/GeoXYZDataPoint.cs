using System;
using MathNet.Numerics.LinearAlgebra;
using Newtonsoft.Json;

namespace GarviTor.Spatial
{
	/// <summary>
	/// A point in 3D space (metres, projected or local coordinates).
	/// </summary>
	public class GeoXYZDataPoint
	{
		[JsonProperty(PropertyName = "x")]
		public double X { get; set; }

		[JsonProperty(PropertyName = "y")]
		public double Y { get; set; }

		[JsonProperty(PropertyName = "z")]
		public double Z { get; set; }

		public GeoXYZDataPoint() { }

		public GeoXYZDataPoint(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double DistanceFrom(GeoXYZDataPoint other)
		{
			double dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z;
			return Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		/// <summary>
		/// Length of the point as a vector from the origin.
		/// </summary>
		public double Norm()
		{
			return Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		public static GeoXYZDataPoint operator -(GeoXYZDataPoint a)
		{
			return new GeoXYZDataPoint(-a.X, -a.Y, -a.Z);
		}

		public static GeoXYZDataPoint operator +(GeoXYZDataPoint a, GeoXYZDataPoint b)
		{
			return new GeoXYZDataPoint(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static GeoXYZDataPoint operator -(GeoXYZDataPoint a, GeoXYZDataPoint b)
		{
			return new GeoXYZDataPoint(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		/// <summary>
		/// The point moved by a 4x4 homogeneous transformation matrix.
		/// </summary>
		public static GeoXYZDataPoint operator *(Matrix<double> m, GeoXYZDataPoint p)
		{
			return new GeoXYZDataPoint(
				m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
				m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
				m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);
		}

		public override string ToString() => $"{X}, {Y}, {Z}";
	}
}
