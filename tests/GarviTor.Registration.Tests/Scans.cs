using System.Globalization;
using GarviTor.Spatial;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Registration.Tests
{
	/// <summary>
	/// Trajectories the tests write: a walk at 1 m/s between stops, sampled at 100 Hz.
	/// </summary>
	internal static class Scans
	{
		public const double StartTime = 1000;
		public const double SampleInterval = 0.01;

		/// <summary>
		/// Walks from the first stop to each next one in 10 s, waiting stopSeconds at each stop
		/// between; the walk starts and ends moving (first 5 s before the first stop, last 5 s after
		/// the last one).
		/// </summary>
		public static List<(double Time, GeoXYZDataPoint Position)> Walk(IList<GeoXYZDataPoint> stops, double stopSeconds)
		{
			var legs = new List<(GeoXYZDataPoint From, GeoXYZDataPoint To, double Seconds)>();
			var lead = new GeoXYZDataPoint(stops[0].X - 5, stops[0].Y, stops[0].Z);
			legs.Add((lead, stops[0], 5));
			for (int i = 0; i < stops.Count; i++)
			{
				legs.Add((stops[i], stops[i], stopSeconds));
				if (i + 1 < stops.Count)
					legs.Add((stops[i], stops[i + 1], 10));
			}
			var last = stops[^1];
			legs.Add((last, new GeoXYZDataPoint(last.X + 5, last.Y, last.Z), 5));

			var samples = new List<(double, GeoXYZDataPoint)>();
			double legStart = 0;
			foreach (var (from, to, seconds) in legs)
			{
				int count = (int)Math.Round(seconds / SampleInterval);
				for (int i = 0; i < count; i++)
				{
					double f = (double)i / count;
					samples.Add((StartTime + legStart + i * SampleInterval,
						new GeoXYZDataPoint(from.X + f * (to.X - from.X), from.Y + f * (to.Y - from.Y), from.Z + f * (to.Z - from.Z))));
				}
				legStart += seconds;
			}
			return samples;
		}

		public static string WriteTrajectory(string path, IEnumerable<(double Time, GeoXYZDataPoint Position)> samples)
		{
			var lines = new List<string> { "% time x y z q0 q1 q2 q3" };
			lines.AddRange(samples.Select(s => string.Join(" ", new[] { s.Time, s.Position.X, s.Position.Y, s.Position.Z, 1, 0, 0, 0 }
				.Select(v => v.ToString("R", CultureInfo.InvariantCulture)))));
			File.WriteAllLines(path, lines);
			return path;
		}

		/// <summary>
		/// A quarter-and-a-bit turn about Z (30 degrees) and a shift, as a 4x4 matrix.
		/// </summary>
		public static Matrix<double> KnownTransform()
		{
			double c = Math.Cos(Math.PI / 6), s = Math.Sin(Math.PI / 6);
			return Matrix<double>.Build.DenseOfArray(new double[,]
			{
				{ c, -s, 0, 100 },
				{ s, c, 0, 200 },
				{ 0, 0, 1, 5 },
				{ 0, 0, 0, 1 },
			});
		}

		public static GeoXYZDataPoint Transform(Matrix<double> m, GeoXYZDataPoint p) => m * p;
	}
}
