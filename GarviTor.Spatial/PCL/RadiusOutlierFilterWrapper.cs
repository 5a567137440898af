// Stands in for the radius outlier removal filter of the maker's native point-cloud library (a PCL
// wrapper DLL), which is not here: computed in C# over a k-d tree.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// Keeps the points that have at least minimumNeighbours other points within searchRadius.
	/// </summary>
	public class RadiusOutlierFilterWrapper : PCLFilterUsingIndices
	{
		private readonly double m_SearchRadius;
		private readonly int m_MinimumNeighbours;

		public RadiusOutlierFilterWrapper(double searchRadius, int minimumNeighbours)
		{
			m_SearchRadius = searchRadius;
			m_MinimumNeighbours = minimumNeighbours;
		}

		public bool ApplyFilter(double[] xValues, double[] yValues, double[] zValues, int[] indicesToFilter, int indexCount,
			MessageReporter messageReporter, ProgressReporter progressReporter,
			ref int[] retainedIndices, ref int retainedCount, ref string errorMessage)
		{
			return Run(xValues, yValues, zValues, indicesToFilter, indexCount, messageReporter, progressReporter,
				out retainedIndices, out retainedCount, out errorMessage);
		}

		protected override bool Filter(double[] xValues, double[] yValues, double[] zValues, int[] points,
			ProgressReporter progressReporter, out int[] retainedPositions, out string errorMessage)
		{
			retainedPositions = null;
			if (m_SearchRadius <= 0)
			{
				errorMessage = "The search radius must be above zero.";
				return false;
			}
			var tree = new KdTree(xValues, yValues, zValues, points);
			var keep = new bool[points.Length];
			Parallel.For(0, points.Length, () => new List<int>(), (i, _, found) =>
			{
				int p = points[i];
				tree.Radius(xValues[p], yValues[p], zValues[p], m_SearchRadius, found);
				// The point itself is among those found.
				keep[i] = found.Count - 1 >= m_MinimumNeighbours;
				return found;
			}, _ => { });
			retainedPositions = Enumerable.Range(0, points.Length).Where(i => keep[i]).ToArray();
			errorMessage = string.Empty;
			return true;
		}
	}
}
