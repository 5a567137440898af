// Stands in for the statistical outlier removal filter of the maker's native point-cloud library
// (a PCL wrapper DLL), which is not here: computed in C# over a k-d tree.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// Statistical outlier removal: a point is kept when its mean distance to its nearest
	/// neighbours is no more than the mean of those distances over all points plus
	/// standardDeviationMultiplier standard deviations.
	/// </summary>
	public class SORFilterWrapper : PCLFilterUsingIndices
	{
		private readonly int m_NeighboursToFind;
		private readonly double m_StandardDeviationMultiplier;

		public SORFilterWrapper(int neighboursToFind, double standardDeviationMultiplier)
		{
			m_NeighboursToFind = neighboursToFind;
			m_StandardDeviationMultiplier = standardDeviationMultiplier;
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
			if (m_NeighboursToFind < 1)
			{
				errorMessage = "The number of neighbours must be at least 1.";
				return false;
			}
			var tree = new KdTree(xValues, yValues, zValues, points);
			var meanDistances = new double[points.Length];
			int k = m_NeighboursToFind + 1;
			Parallel.For(0, points.Length, () => (new int[k], new double[k]), (i, _, buffers) =>
			{
				int p = points[i];
				int found = tree.Nearest(xValues[p], yValues[p], zValues[p], k, buffers.Item1, buffers.Item2);
				double sum = 0;
				int used = 0;
				// The first neighbour found is the point itself.
				for (int j = 1; j < found; j++, used++)
					sum += Math.Sqrt(buffers.Item2[j]);
				meanDistances[i] = used == 0 ? double.MaxValue : sum / used;
				return buffers;
			}, _ => { });

			var valid = meanDistances.Where(d => d != double.MaxValue).ToArray();
			double mean = valid.Length == 0 ? 0 : valid.Average();
			double variance = valid.Length < 2 ? 0 : valid.Sum(d => (d - mean) * (d - mean)) / (valid.Length - 1);
			double threshold = mean + m_StandardDeviationMultiplier * Math.Sqrt(variance);
			retainedPositions = Enumerable.Range(0, points.Length).Where(i => meanDistances[i] <= threshold).ToArray();
			errorMessage = string.Empty;
			return true;
		}
	}
}
