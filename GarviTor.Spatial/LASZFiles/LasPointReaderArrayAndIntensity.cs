/*
 * Keeps each point as an IntensityPoint object in a list rather than in parallel arrays, and
 * tracks the largest intensity as points are added. Count is the list length, so no separate
 * counter is kept.
 */
using System.Collections.Generic;
using GarviTor.Spatial.LASZ;
using laszip.net;

namespace GarviTor.Spatial.LASZFiles
{
	/// <summary>
	/// Reads each point's coordinates and intensity, and keeps the largest intensity seen.
	/// </summary>
	public class LasPointReaderArrayAndIntensity : ILasPointReader
	{
		public class IntensityPoint
		{
			public double X { get; set; }
			public double Y { get; set; }
			public double Z { get; set; }
			public ushort Intensity { get; set; }
		}

		public List<IntensityPoint> Points { get; private set; } = new List<IntensityPoint>();

		public ushort MaxIntensity { get; private set; }

		public int Count => Points.Count;

		public laszip_header Header { get; private set; }

		public void InitialisePointCollection(int size, laszip_header header)
		{
			Header = header;
			// size only presets the list's capacity; Add still grows the list if more points
			// arrive.
			Points = new List<IntensityPoint>(size);
			// Reset so a maximum from an earlier read does not carry over; it stays 0 if no points
			// are added.
			MaxIntensity = 0;
		}

		public void Add(laszip_point point)
		{
			Points.Add(new IntensityPoint { X = point.XFromPoint(Header), Y = point.YFromPoint(Header), Z = point.ZFromPoint(Header), Intensity = point.intensity });
			if (point.intensity > MaxIntensity)
				MaxIntensity = point.intensity;
		}
	}
}
