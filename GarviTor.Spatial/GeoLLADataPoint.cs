namespace GarviTor.Spatial
{
	/// <summary>
	/// A geodetic position: latitude and longitude in decimal degrees, altitude in metres.
	/// </summary>
	public class GeoLLADataPoint
	{
		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public double Altitude { get; set; }

		public GeoLLADataPoint(double latitude, double longitude, double altitude)
		{
			Latitude = latitude;
			Longitude = longitude;
			Altitude = altitude;
		}
	}

	/// <summary>
	/// A geodetic position with the time it was recorded.
	/// </summary>
	public class TimedGeoLLADataPoint
	{
		public double Timestamp { get; set; }

		public GeoLLADataPoint LLA { get; set; }
	}
}
