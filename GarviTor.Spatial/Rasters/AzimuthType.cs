namespace GarviTor.Spatial.Rasters
{
	/// <summary>
	/// How azimuths are measured: STANDARD is anticlockwise from the +X axis, seen from above.
	/// </summary>
	public enum AzimuthType
	{
		STANDARD
	}
}
