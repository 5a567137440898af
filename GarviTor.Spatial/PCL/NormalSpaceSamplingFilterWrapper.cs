// Stands in for the normal space sampling filter of the maker's native point-cloud library (a PCL
// wrapper DLL), which is not here: computed in C#.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// Keeps SampleSize points spread as evenly as it can over the directions of their normals:
	/// normals are binned BinsX x BinsY x BinsZ over [-1, 1] per axis and points are drawn from
	/// the bins in turn. Normals come from the KNearestNeighbours nearest points, or from the points
	/// within SearchRadius when that is above zero.
	/// </summary>
	public class NormalSpaceSamplingFilterWrapper : PCLFilterUsingIndices
	{
		public double SearchRadius { get; set; }

		public int KNearestNeighbours { get; set; } = 7;

		public int SampleSize { get; set; }

		public int BinsX { get; set; } = 10;

		public int BinsY { get; set; } = 10;

		public int BinsZ { get; set; } = 10;

		public NormalSpaceSamplingFilterWrapper(int sampleSize)
		{
			SampleSize = sampleSize;
		}

		public NormalSpaceSamplingFilterWrapper(double? searchRadius, int? kNearestNeighbours, int sampleSize, int binsX, int binsY, int binsZ)
			: this(sampleSize)
		{
			SearchRadius = searchRadius ?? 0;
			KNearestNeighbours = kNearestNeighbours ?? 0;
			BinsX = binsX;
			BinsY = binsY;
			BinsZ = binsZ;
		}

		public bool ApplyFilter(double[] xValues, double[] yValues, double[] zValues, int[] indicesToFilter, int indexCount,
			MessageReporter messageReporter, ProgressReporter progressReporter,
			out int[] retainedIndices, out int retainedCount, out string errorMessage)
		{
			return Run(xValues, yValues, zValues, indicesToFilter, indexCount, messageReporter, progressReporter,
				out retainedIndices, out retainedCount, out errorMessage);
		}

		protected override bool Filter(double[] xValues, double[] yValues, double[] zValues, int[] points,
			ProgressReporter progressReporter, out int[] retainedPositions, out string errorMessage)
		{
			retainedPositions = null;
			if (SampleSize < 0 || BinsX < 1 || BinsY < 1 || BinsZ < 1 || (SearchRadius <= 0 && KNearestNeighbours < 3))
			{
				errorMessage = "Normal space sampling needs a sample size, at least one bin per axis and a search radius or at least 3 neighbours.";
				return false;
			}
			if (SampleSize >= points.Length)
			{
				retainedPositions = Enumerable.Range(0, points.Length).ToArray();
				errorMessage = string.Empty;
				return true;
			}

			NormalEstimation.Compute(xValues, yValues, zValues, points, KNearestNeighbours, SearchRadius, out var nx, out var ny, out var nz);
			var bins = new Dictionary<int, List<int>>();
			for (int i = 0; i < points.Length; i++)
			{
				int key = double.IsNaN(nx[i]) ? -1 :
					(Bin(nx[i], BinsX) * BinsY + Bin(ny[i], BinsY)) * BinsZ + Bin(nz[i], BinsZ);
				if (!bins.TryGetValue(key, out var list))
					bins[key] = list = new List<int>();
				list.Add(i);
			}

			// Each bin is shuffled with a fixed seed, so a run repeats; bins then give one point each
			// in turn until the sample is full.
			var random = new Random(0);
			var queues = bins.OrderBy(b => b.Key).Select(b => b.Value.OrderBy(_ => random.Next()).ToList()).ToList();
			var chosen = new List<int>(SampleSize);
			for (int round = 0; chosen.Count < SampleSize; round++)
			{
				foreach (var queue in queues)
				{
					if (round < queue.Count && chosen.Count < SampleSize)
						chosen.Add(queue[round]);
				}
			}
			chosen.Sort();
			retainedPositions = chosen.ToArray();
			errorMessage = string.Empty;
			return true;
		}

		private static int Bin(double value, int bins) => Math.Clamp((int)Math.Floor((value + 1) / 2 * bins), 0, bins - 1);
	}
}
