using GarviTor.Spatial.LASZ;
using laszip.net;

namespace GarviTor.Spatial.LASZFiles
{
	public static class LasLazUtilities
	{
		/// <summary>
		/// The point in world coordinates with its LAS attributes.
		/// </summary>
		public static PointCloudPoint FromLazPoint(laszip_point point, laszip_header header)
		{
			return new PointCloudPoint(point.XFromPoint(header), point.YFromPoint(header), point.ZFromPoint(header),
				point.intensity, point.classification, point.point_source_ID, point.gps_time,
				new[] { point.rgb[0], point.rgb[1], point.rgb[2] })
			{
				UserData = point.user_data
			};
		}
	}
}
