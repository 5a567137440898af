using laszip.net;

namespace GarviTor.Spatial.LASZ
{
	/// <summary>
	/// World coordinates of a LAS point from the scale and offset of its file's header.
	/// </summary>
	public static class LaszipPointExtensions
	{
		public static double XFromPoint(this laszip_point point, laszip_header header) => point.X * header.x_scale_factor + header.x_offset;

		public static double YFromPoint(this laszip_point point, laszip_header header) => point.Y * header.y_scale_factor + header.y_offset;

		public static double ZFromPoint(this laszip_point point, laszip_header header) => point.Z * header.z_scale_factor + header.z_offset;
	}
}
