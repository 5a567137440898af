namespace GarviTor.Spatial
{
	/// <summary>
	/// One point of a cloud with the LAS attributes the tools carry through.
	/// </summary>
	public class PointCloudPoint : ClusterExtraction.IBasePoint
	{
		public double X { get; set; }

		public double Y { get; set; }

		public double Z { get; set; }

		public ushort Intensity { get; set; }

		public byte Classification { get; set; }

		public ushort SourceID { get; set; }

		public double GpsTime { get; set; }

		public ushort[] RGB { get; set; } = new ushort[3];

		public byte UserData { get; set; }

		/// <summary>
		/// The point's surface normal, where one was read with the point (0, 0, 0 otherwise).
		/// </summary>
		public double NormalX { get; set; }

		public double NormalY { get; set; }

		public double NormalZ { get; set; }

		public PointCloudPoint() { }

		public PointCloudPoint(double x, double y, double z, ushort intensity, byte classification, ushort sourceID, double gpsTime)
		{
			X = x;
			Y = y;
			Z = z;
			Intensity = intensity;
			Classification = classification;
			SourceID = sourceID;
			GpsTime = gpsTime;
		}

		public PointCloudPoint(double x, double y, double z, ushort intensity, byte classification, ushort sourceID, double gpsTime, ushort[] rgb)
			: this(x, y, z, intensity, classification, sourceID, gpsTime)
		{
			RGB = rgb;
		}
	}
}
