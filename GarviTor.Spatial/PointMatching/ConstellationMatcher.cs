using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarviTor.Spatial.PointMatching
{
	/// <summary>
	/// Pairs reference and comparison points by the shape they make, whatever their position and
	/// rotation: a set of pairs is consistent when every distance between two of its reference
	/// points matches the distance between their comparison partners within the tolerance. Each
	/// pair of pairs whose distances match seeds a set, grown by the best-fitting pair that stays
	/// consistent; the largest set wins, then the one whose distances match best.
	/// </summary>
	internal sealed class ConstellationMatcher
	{
		private readonly double[,] m_ReferenceDistances;
		private readonly double[,] m_ComparisonDistances;

		public ConstellationMatcher(IList<GeoXYZDataPoint> reference, IList<GeoXYZDataPoint> comparison, bool horizontalDistances)
		{
			m_ReferenceDistances = Distances(reference, horizontalDistances);
			m_ComparisonDistances = Distances(comparison, horizontalDistances);
		}

		private static double[,] Distances(IList<GeoXYZDataPoint> points, bool horizontal)
		{
			var distances = new double[points.Count, points.Count];
			for (int i = 0; i < points.Count; i++)
				for (int j = 0; j < points.Count; j++)
				{
					double dx = points[i].X - points[j].X, dy = points[i].Y - points[j].Y, dz = horizontal ? 0 : points[i].Z - points[j].Z;
					distances[i, j] = Math.Sqrt(dx * dx + dy * dy + dz * dz);
				}
			return distances;
		}

		/// <summary>
		/// The best consistent set of (reference, comparison) index pairs, in the order they were
		/// found; it stops early once enough points (expected, or all there can be) are paired.
		/// </summary>
		public List<(int reference, int comparison)> Match(double tolerance, uint? expected, CancellationToken cancellationToken)
		{
			int n = m_ReferenceDistances.GetLength(0), m = m_ComparisonDistances.GetLength(0);
			int enough = Math.Min(n, m);
			if (expected.HasValue && expected.Value > 0)
				enough = Math.Min(enough, (int)expected.Value);
			var best = new List<(int, int)>();
			double bestDisparity = double.MaxValue;
			var tried = new HashSet<(int, int, int, int)>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
					for (int k = 0; k < m; k++)
						for (int l = 0; l < m; l++)
						{
							if (k == l || Math.Abs(m_ReferenceDistances[i, j] - m_ComparisonDistances[k, l]) > tolerance || tried.Contains((i, j, k, l)))
								continue;
							cancellationToken.ThrowIfCancellationRequested();
							var set = Grow(new List<(int, int)> { (i, k), (j, l) }, tolerance, out double disparity);
							foreach (var (a, b) in set)
								foreach (var (c, d) in set)
									if (a < c)
										tried.Add((a, c, b, d));
							if (set.Count > best.Count || (set.Count == best.Count && disparity < bestDisparity))
							{
								best = set;
								bestDisparity = disparity;
								if (best.Count >= enough)
									return best;
							}
						}
			return best;
		}

		private List<(int, int)> Grow(List<(int reference, int comparison)> set, double tolerance, out double meanDisparity)
		{
			int n = m_ReferenceDistances.GetLength(0), m = m_ComparisonDistances.GetLength(0);
			var usedReference = new HashSet<int>(set.Select(s => s.reference));
			var usedComparison = new HashSet<int>(set.Select(s => s.comparison));
			while (true)
			{
				(int p, int q) bestPair = (-1, -1);
				double bestSum = double.MaxValue;
				for (int p = 0; p < n; p++)
				{
					if (usedReference.Contains(p))
						continue;
					for (int q = 0; q < m; q++)
					{
						if (usedComparison.Contains(q))
							continue;
						double sum = 0;
						foreach (var (a, b) in set)
						{
							double disparity = Math.Abs(m_ReferenceDistances[p, a] - m_ComparisonDistances[q, b]);
							if (disparity > tolerance)
							{
								sum = double.MaxValue;
								break;
							}
							sum += disparity;
						}
						if (sum < bestSum)
						{
							bestSum = sum;
							bestPair = (p, q);
						}
					}
				}
				if (bestPair.p < 0)
					break;
				set.Add(bestPair);
				usedReference.Add(bestPair.p);
				usedComparison.Add(bestPair.q);
			}

			double total = 0;
			int count = 0;
			for (int i = 0; i < set.Count; i++)
				for (int j = i + 1; j < set.Count; j++, count++)
					total += Math.Abs(m_ReferenceDistances[set[i].reference, set[j].reference] - m_ComparisonDistances[set[i].comparison, set[j].comparison]);
			meanDisparity = count == 0 ? 0 : total / count;
			return set;
		}

		/// <summary>
		/// Splits the pairs into the matched points and indices the matchers return; the first
		/// matching lists hold the first minimumControlPoints pairs found.
		/// </summary>
		public static void Output(List<(int reference, int comparison)> pairs, IList<GeoXYZDataPoint> reference, IList<GeoXYZDataPoint> comparison, uint minimumControlPoints,
			out IList<GeoXYZDataPoint> matchedReference, out IList<GeoXYZDataPoint> matchedComparison,
			out IList<GeoXYZDataPoint> firstMatchingReference, out IList<GeoXYZDataPoint> firstMatchingComparison,
			out IList<int> matchedReferenceIndices, out IList<int> matchedComparisonIndices,
			out IList<int> firstMatchingReferenceIndices, out IList<int> firstMatchingComparisonIndices)
		{
			var first = pairs.Take((int)Math.Max(minimumControlPoints, 1)).ToList();
			matchedReferenceIndices = pairs.Select(p => p.reference).ToList();
			matchedComparisonIndices = pairs.Select(p => p.comparison).ToList();
			firstMatchingReferenceIndices = first.Select(p => p.reference).ToList();
			firstMatchingComparisonIndices = first.Select(p => p.comparison).ToList();
			matchedReference = matchedReferenceIndices.Select(i => reference[i]).ToList();
			matchedComparison = matchedComparisonIndices.Select(i => comparison[i]).ToList();
			firstMatchingReference = firstMatchingReferenceIndices.Select(i => reference[i]).ToList();
			firstMatchingComparison = firstMatchingComparisonIndices.Select(i => comparison[i]).ToList();
		}
	}
}
