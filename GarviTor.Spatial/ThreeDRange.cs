using System;
using System.Collections.Generic;
using System.Globalization;

namespace GarviTor.Spatial
{
	/// <summary>
	/// Axis-aligned extents of a set of points.
	/// </summary>
	public class ThreeDRange
	{
		public double XMin { get; set; } = double.MaxValue;
		public double XMax { get; set; } = double.MinValue;
		public double YMin { get; set; } = double.MaxValue;
		public double YMax { get; set; } = double.MinValue;
		public double ZMin { get; set; } = double.MaxValue;
		public double ZMax { get; set; } = double.MinValue;

		/// <summary>
		/// Empty extents: the first UpdateExtents sets them to that point.
		/// </summary>
		public ThreeDRange() { }

		public ThreeDRange(double xMin, double xMax, double yMin, double yMax, double zMin, double zMax)
		{
			XMin = xMin;
			XMax = xMax;
			YMin = yMin;
			YMax = yMax;
			ZMin = zMin;
			ZMax = zMax;
		}

		/// <summary>
		/// Extents of the coordinate arrays.
		/// </summary>
		public static ThreeDRange Create(IList<double> xValues, IList<double> yValues, IList<double> zValues)
		{
			var range = new ThreeDRange();
			for (int i = 0; i < xValues.Count; i++)
				range.UpdateExtents(xValues[i], yValues[i], zValues[i]);
			return range;
		}

		/// <summary>
		/// The smallest extents holding both.
		/// </summary>
		public static ThreeDRange CreateCombinedExtents(ThreeDRange first, ThreeDRange second)
		{
			return new ThreeDRange(Math.Min(first.XMin, second.XMin), Math.Max(first.XMax, second.XMax),
				Math.Min(first.YMin, second.YMin), Math.Max(first.YMax, second.YMax),
				Math.Min(first.ZMin, second.ZMin), Math.Max(first.ZMax, second.ZMax));
		}

		/// <summary>
		/// Reads bounds written as "([xmin, xmax], [ymin, ymax], [zmin, zmax])" (PDAL's form);
		/// null when the text does not hold six numbers.
		/// </summary>
		public static ThreeDRange FromPipelineString(string bounds)
		{
			var parts = bounds.Split(new[] { '(', ')', '[', ']', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 6)
				return null;
			var values = new double[6];
			for (int i = 0; i < 6; i++)
			{
				if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
					return null;
			}
			return new ThreeDRange(values[0], values[1], values[2], values[3], values[4], values[5]);
		}

		public bool IsPointWithinExtents(double x, double y, double z)
		{
			return x >= XMin && x <= XMax && y >= YMin && y <= YMax && z >= ZMin && z <= ZMax;
		}

		public void UpdateExtents(double x, double y, double z)
		{
			if (x < XMin) XMin = x;
			if (x > XMax) XMax = x;
			if (y < YMin) YMin = y;
			if (y > YMax) YMax = y;
			if (z < ZMin) ZMin = z;
			if (z > ZMax) ZMax = z;
		}
	}
}
