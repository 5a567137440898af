using System;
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

		public override string ToString() => $"{X}, {Y}, {Z}";
	}
}
