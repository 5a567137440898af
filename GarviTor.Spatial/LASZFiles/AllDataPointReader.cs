/*
 * Fills a PointCloudData with each point's scaled coordinates and raw LAS attributes as the points
 * arrive. InitialisePointCollection stores the header and allocates one slot per expected point in
 * every array. Each Add then writes to index Count and advances it, so the header must be set
 * before the first Add.
 */
using GarviTor.Spatial.LASZ;
using laszip.net;

namespace GarviTor.Spatial.LASZFiles
{
	/// <summary>
	/// Reads coordinates, GPS time, intensity, colour and classification of every point into a
	/// PointCloudData.
	/// </summary>
	public class AllDataPointReader : ILasPointReader
	{
		public PointCloudData Points { get; private set; } = new PointCloudData();

		public int Count { get; private set; }

		public laszip_header Header { get; private set; }

		/// <summary>
		/// Replaces any earlier arrays and resets Count, so a second read starts fresh; size must
		/// cover every later Add, or indexing past the end throws.
		/// </summary>
		public void InitialisePointCollection(int size, laszip_header header)
		{
			Header = header;
			Count = 0;
			Points = new PointCloudData
			{
				XValues = new double[size],
				YValues = new double[size],
				ZValues = new double[size],
				GpsTime = new double[size],
				Intensity = new ushort[size],
				RGB = new ushort[size][],
				Classifications = new byte[size]
			};
		}

		public void Add(laszip_point point)
		{
			Points.XValues[Count] = point.XFromPoint(Header);
			Points.YValues[Count] = point.YFromPoint(Header);
			Points.ZValues[Count] = point.ZFromPoint(Header);
			Points.GpsTime[Count] = point.gps_time;
			Points.Intensity[Count] = point.intensity;
			// A new three-element array per point, so each entry holds its own colour values
			// rather than sharing point.rgb.
			Points.RGB[Count] = new[] { point.rgb[0], point.rgb[1], point.rgb[2] };
			Points.Classifications[Count] = point.classification;
			Count++;
		}
	}
}
