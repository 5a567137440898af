using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.DataStructures
{
	/// <summary>
	/// A named surveyed or measured position.
	/// </summary>
	public class ControlPoint
	{
		public string Name { get; set; }

		public GeoXYZDataPoint Position { get; set; }

		public ControlPoint(string name, GeoXYZDataPoint position)
		{
			Name = name;
			Position = position;
		}

		public ControlPoint(string name, double x, double y, double z) : this(name, new GeoXYZDataPoint(x, y, z)) { }

		/// <summary>
		/// The control point moved by a rigid transformation matrix.
		/// </summary>
		public static ControlPoint operator *(Matrix<double> m, ControlPoint point)
		{
			var p = point.Position;
			return new ControlPoint(point.Name,
				m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3],
				m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3],
				m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3]);
		}
	}
}
