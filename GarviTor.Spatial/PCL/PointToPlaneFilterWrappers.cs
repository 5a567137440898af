// Stands in for the point-to-plane noise filters of the maker's native point-cloud library (a PCL
// wrapper DLL), which is not here: computed in C# over a k-d tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// Fits a plane to each point's neighbourhood and removes the point when its distance from the
	/// plane is above AbsoluteThreshold plus RelativeThreshold times the RMS distance of the
	/// neighbours from it (0 and 3 when not given). A point with fewer than three neighbours has no
	/// plane and is removed. CentreToOrigin moves the points to their centroid before fitting, for
	/// precision with large coordinates.
	/// </summary>
	public abstract class PointToPlaneFilterWrapper : PCLFilterUsingIndices
	{
		private const double s_DefaultRelativeThreshold = 3.0;
		private readonly double m_AbsoluteThreshold;
		private readonly double m_RelativeThreshold;

		public bool CentreToOrigin { get; set; }

		protected PointToPlaneFilterWrapper(double? absoluteThreshold, double? relativeThreshold)
		{
			m_AbsoluteThreshold = absoluteThreshold ?? 0;
			m_RelativeThreshold = relativeThreshold ?? s_DefaultRelativeThreshold;
		}

		/// <summary>
		/// The neighbours of the point at (x, y, z), the point itself included.
		/// </summary>
		private protected abstract int FindNeighbours(KdTree tree, double x, double y, double z, int[] buffer, double[] distances, List<int> list, out IReadOnlyList<int> neighbours);

		protected override bool Filter(double[] xValues, double[] yValues, double[] zValues, int[] points,
			ProgressReporter progressReporter, out int[] retainedPositions, out string errorMessage)
		{
			if (CentreToOrigin && points.Length > 0)
			{
				double cx = points.Average(p => xValues[p]), cy = points.Average(p => yValues[p]), cz = points.Average(p => zValues[p]);
				var shifted = points.Select((p, i) => i).ToArray();
				var sx = points.Select(p => xValues[p] - cx).ToArray();
				var sy = points.Select(p => yValues[p] - cy).ToArray();
				var sz = points.Select(p => zValues[p] - cz).ToArray();
				return FilterPoints(sx, sy, sz, shifted, out retainedPositions, out errorMessage);
			}
			return FilterPoints(xValues, yValues, zValues, points, out retainedPositions, out errorMessage);
		}

		private bool FilterPoints(double[] xValues, double[] yValues, double[] zValues, int[] points, out int[] retainedPositions, out string errorMessage)
		{
			var tree = new KdTree(xValues, yValues, zValues, points);
			var keep = new bool[points.Length];
			int bufferSize = NeighbourBufferSize;
			Parallel.For(0, points.Length, () => (new int[bufferSize], new double[bufferSize], new List<int>()), (i, _, buffers) =>
			{
				int p = points[i];
				int found = FindNeighbours(tree, xValues[p], yValues[p], zValues[p], buffers.Item1, buffers.Item2, buffers.Item3, out var neighbours);
				if (found < 3)
					return buffers;
				var plane = LocalPlane.Fit(xValues, yValues, zValues, neighbours, found);
				double sum = 0;
				for (int j = 0; j < found; j++)
				{
					double d = plane.DistanceTo(xValues[neighbours[j]], yValues[neighbours[j]], zValues[neighbours[j]]);
					sum += d * d;
				}
				double rms = Math.Sqrt(sum / found);
				keep[i] = plane.DistanceTo(xValues[p], yValues[p], zValues[p]) <= m_AbsoluteThreshold + m_RelativeThreshold * rms;
				return buffers;
			}, _ => { });
			retainedPositions = Enumerable.Range(0, points.Length).Where(i => keep[i]).ToArray();
			errorMessage = string.Empty;
			return true;
		}

		protected virtual int NeighbourBufferSize => 1;
	}

	/// <summary>
	/// The point-to-plane filter over each point's k nearest neighbours.
	/// </summary>
	public class KNNPointToPlaneFilterWrapper : PointToPlaneFilterWrapper
	{
		private readonly int m_NeighboursToFind;

		public KNNPointToPlaneFilterWrapper(int neighboursToFind, double? absoluteThreshold, double? relativeThreshold)
			: base(absoluteThreshold, relativeThreshold)
		{
			m_NeighboursToFind = neighboursToFind;
		}

		protected override int NeighbourBufferSize => m_NeighboursToFind + 1;

		private protected override int FindNeighbours(KdTree tree, double x, double y, double z, int[] buffer, double[] distances, List<int> list, out IReadOnlyList<int> neighbours)
		{
			neighbours = buffer;
			return tree.Nearest(x, y, z, m_NeighboursToFind + 1, buffer, distances);
		}
	}

	/// <summary>
	/// The point-to-plane filter over the neighbours within a search radius, widened to the maximum
	/// radius when fewer than three points are found.
	/// </summary>
	public class RadiusNNPointToPlaneFilterWrapper : PointToPlaneFilterWrapper
	{
		private readonly double m_SearchRadius;
		private readonly double m_MaximumSearchRadius;

		public RadiusNNPointToPlaneFilterWrapper(double searchRadius, double maximumSearchRadius, double? absoluteThreshold, double? relativeThreshold)
			: base(absoluteThreshold, relativeThreshold)
		{
			m_SearchRadius = searchRadius;
			m_MaximumSearchRadius = maximumSearchRadius;
		}

		private protected override int FindNeighbours(KdTree tree, double x, double y, double z, int[] buffer, double[] distances, List<int> list, out IReadOnlyList<int> neighbours)
		{
			neighbours = list;
			tree.Radius(x, y, z, m_SearchRadius, list);
			if (list.Count < 3 && m_MaximumSearchRadius > m_SearchRadius)
				tree.Radius(x, y, z, m_MaximumSearchRadius, list);
			return list.Count;
		}
	}
}
