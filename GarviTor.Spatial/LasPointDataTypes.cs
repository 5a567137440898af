namespace GarviTor.Spatial
{
	/// <summary>
	/// The per-point values a process needs read from a LAS file. The single-axis and
	/// GPS names stand for the same reads as XYZ and GpsTime.
	/// </summary>
	public enum LasPointDataTypes
	{
		XYZ,
		GpsTime,
		Intensity,
		RGB,
		Classification,
		X = XYZ,
		Z = XYZ,
		Gps = GpsTime,
		GpsTimeStamp = GpsTime
	}
}
