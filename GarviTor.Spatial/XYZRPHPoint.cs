namespace GarviTor.Spatial
{
	/// <summary>
	/// A position with roll, pitch and heading in degrees.
	/// </summary>
	public class XYZRPHPoint
	{
		public GeoXYZDataPoint XYZ { get; set; }

		public double Roll { get; set; }

		public double Pitch { get; set; }

		public double Heading { get; set; }

		public XYZRPHPoint(double x, double y, double z, double roll, double pitch, double heading)
		{
			XYZ = new GeoXYZDataPoint(x, y, z);
			Roll = roll;
			Pitch = pitch;
			Heading = heading;
		}
	}
}
