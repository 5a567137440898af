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
	}
}
