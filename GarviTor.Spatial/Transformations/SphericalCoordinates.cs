using System;
using GarviTor.Spatial.Rasters;
using MathNet.Spatial.Units;

namespace GarviTor.Spatial.Transformations
{
	/// <summary>
	/// Conversions between Cartesian points and range, azimuth and elevation (elevation up from the
	/// XY plane), and between equirectangular image pixels and directions.
	/// </summary>
	public static class SphericalCoordinates
	{
		public static void CartesianToSphericalCoordinate(double x, double y, double z, double range, out Angle azimuth, out Angle elevation, AzimuthType azimuthType)
		{
			azimuth = Angle.FromRadians(Math.Atan2(y, x));
			elevation = Angle.FromRadians(range > 0 ? Math.Asin(Math.Clamp(z / range, -1, 1)) : 0);
		}

		public static void SphericalToCartesianCoordinate(Angle azimuth, Angle elevation, double range, out double x, out double y, out double z)
		{
			double horizontal = range * Math.Cos(elevation.Radians);
			x = horizontal * Math.Cos(azimuth.Radians);
			y = horizontal * Math.Sin(azimuth.Radians);
			z = range * Math.Sin(elevation.Radians);
		}

		/// <summary>
		/// The direction of a pixel of an equirectangular image spanning widthInRadians across and
		/// heightInRadians down: theta is the azimuth from the left edge, phi the angle down from
		/// the top (polar angle).
		/// </summary>
		public static void CartesianToSphericalCoordinates(double xPixel, double yPixel, int widthInPixels, int heightInPixels, double widthInRadians, double heightInRadians, out double theta, out double phi)
		{
			theta = xPixel / widthInPixels * widthInRadians;
			phi = yPixel / heightInPixels * heightInRadians;
		}

		/// <summary>
		/// The point at radius r in the direction of azimuth theta and polar angle phi (from +Z).
		/// </summary>
		public static void SphericalToCartesianCoordinates(double r, double theta, double phi, out double x, out double y, out double z)
		{
			x = r * Math.Sin(phi) * Math.Cos(theta);
			y = r * Math.Sin(phi) * Math.Sin(theta);
			z = r * Math.Cos(phi);
		}
	}
}
