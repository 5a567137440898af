using System;
using System.Collections.Generic;

namespace GarviTor.Spatial.Rasters
{
	/// <summary>
	/// Two-dimensional binning of directions into raster cells.
	/// </summary>
	public static class HistCounts2
	{
		/// <summary>
		/// Bins each (altitude, azimuth) pair, in degrees, into the raster whose row edges fall from
		/// altitudeEdges[0] and whose column edges rise from azimuthEdges[0] in steps of
		/// degreesPerPixel. Azimuths are taken modulo 360 from the first edge. Each cell of indexMap
		/// lists the positions of its values, or is null when it has none; values outside the raster
		/// are left out.
		/// </summary>
		public static void Run(double[] altitudes, double[] azimuths, double[] altitudeEdges, double[] azimuthEdges, double degreesPerPixel,
			out List<int>[,] indexMap, Action<string> logger = null)
		{
			int rows = altitudeEdges.Length - 1, columns = azimuthEdges.Length - 1;
			indexMap = new List<int>[rows, columns];
			int outside = 0;
			for (int i = 0; i < altitudes.Length; i++)
			{
				int row = (int)Math.Floor((altitudeEdges[0] - altitudes[i]) / degreesPerPixel);
				if (row == rows && altitudes[i] >= altitudeEdges[rows])
					row = rows - 1;
				double offset = (azimuths[i] - azimuthEdges[0]) % 360;
				if (offset < 0)
					offset += 360;
				int column = (int)Math.Floor(offset / degreesPerPixel);
				if (row < 0 || row >= rows || column >= columns || double.IsNaN(altitudes[i]) || double.IsNaN(azimuths[i]))
				{
					outside++;
					continue;
				}
				(indexMap[row, column] ??= new List<int>()).Add(i);
			}
			logger?.Invoke($"Binned {altitudes.Length - outside:n0} directions into a {rows} x {columns} raster; {outside:n0} fell outside it.");
		}
	}
}
