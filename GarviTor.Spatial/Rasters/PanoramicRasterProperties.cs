using System;
using GarviTor.Spatial.Transformations;
using MathNet.Spatial.Units;

namespace GarviTor.Spatial.Rasters
{
	/// <summary>
	/// The cells of an equirectangular raster of directions. Rows run down from altitude +90 to -90
	/// degrees; columns run anticlockwise (STANDARD azimuth, degrees) from -180, or from -90 (the -Y
	/// direction) when zeroAzimuthFromNegativeY. A full raster spans 360 degrees of azimuth; with
	/// hemisphereInPositiveX it spans only the +X half, -90 to 90. Cells are square.
	/// </summary>
	public class PanoramicRasterProperties
	{
		public uint Width { get; }

		public uint Height { get; }

		public double DegreesPerPixel { get; }

		/// <summary>Altitude (degrees) of each row's top edge, then of the bottom edge: Height + 1 values, falling.</summary>
		public double[] AltitudeEdges { get; }

		/// <summary>Azimuth (degrees) of each column's first edge, then of the last edge: Width + 1 values, rising.</summary>
		public double[] AzimuthEdges { get; }

		public PanoramicRasterProperties(int width, bool hemisphereInPositiveX, bool zeroAzimuthFromNegativeY)
		{
			if (width < 2)
				throw new ArgumentOutOfRangeException(nameof(width), "A raster needs at least 2 columns.");
			double span = hemisphereInPositiveX ? 180 : 360;
			double start = hemisphereInPositiveX || zeroAzimuthFromNegativeY ? -90 : -180;
			Width = (uint)width;
			DegreesPerPixel = span / width;
			Height = (uint)Math.Round(180 / DegreesPerPixel);
			AzimuthEdges = new double[Width + 1];
			for (int i = 0; i <= Width; i++)
				AzimuthEdges[i] = start + i * DegreesPerPixel;
			AltitudeEdges = new double[Height + 1];
			for (int i = 0; i <= Height; i++)
				AltitudeEdges[i] = 90 - i * DegreesPerPixel;
		}

		/// <summary>
		/// The altitude and azimuth of the centre of a cell.
		/// </summary>
		public void RetrieveCentralAngles(int verticalIndex, int horizontalIndex, ref Angle altitude, ref Angle azimuth)
		{
			altitude = Angle.FromDegrees(AltitudeEdges[verticalIndex] - DegreesPerPixel / 2);
			azimuth = Angle.FromDegrees(AzimuthEdges[horizontalIndex] + DegreesPerPixel / 2);
		}

		/// <summary>
		/// The point at the given range in the direction of a cell's centre.
		/// </summary>
		public void ReconstructPoint(double range, int verticalIndex, int horizontalIndex, out double x, out double y, out double z)
		{
			Angle altitude = default, azimuth = default;
			RetrieveCentralAngles(verticalIndex, horizontalIndex, ref altitude, ref azimuth);
			SphericalCoordinates.SphericalToCartesianCoordinate(azimuth, altitude, range, out x, out y, out z);
		}
	}
}
