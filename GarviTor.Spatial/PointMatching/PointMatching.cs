/*
 * Finds matching points without a caller-given threshold by trying ever wider tolerances.
 * MatchPoints checks the inputs with CanMatch, which ControlPointMatching also uses. It then
 * builds one ConstellationMatcher and runs Match once per entry of s_Tolerances, from smallest to
 * largest. It stops at the first tolerance that pairs at least the minimum number of points, and
 * ConstellationMatcher.Output then fills the outputs. AnglesBetweenPoints stands apart from
 * matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarviTor.Spatial.PointMatching
{
	/// <summary>
	/// Pairs reference points (such as surveyed control points) with comparison points (such as
	/// the statics of a scan) by the shape they make, with no distance threshold given: the match
	/// tolerance widens step by step until at least the minimum number of points pair up.
	/// </summary>
	public class PointMatching
	{
		public enum DistanceTypes
		{
			ThreeDimensional,
			/// <summary>
			/// Differences in Z are ignored when building the matcher's distance tables.
			/// </summary>
			Horizontal
		}

		public const uint DefaultMinimumControlPoints = 3;

		/// <summary>
		/// Each tolerance doubles the one before and is in the points' coordinate units. For
		/// example, if 0.05 pairs 2 points and 0.1 pairs 3 with a minimum of 3, the search stops at
		/// 0.1.
		/// </summary>
		private static readonly double[] s_Tolerances = { 0.05, 0.1, 0.2, 0.4, 0.8 };

		private readonly IList<GeoXYZDataPoint> m_ReferencePoints;
		private readonly IList<GeoXYZDataPoint> m_ComparisonPoints;
		private readonly uint m_MinimumControlPoints;
		private readonly uint? m_ExpectedControlPoints;
		private readonly DistanceTypes m_DistanceType;

		public PointMatching(IList<GeoXYZDataPoint> referencePoints, IList<GeoXYZDataPoint> comparisonPoints, uint minimumControlPoints,
			uint? expectedControlPoints = null, DistanceTypes distanceType = DistanceTypes.ThreeDimensional)
		{
			m_ReferencePoints = referencePoints;
			m_ComparisonPoints = comparisonPoints;
			m_MinimumControlPoints = minimumControlPoints;
			m_ExpectedControlPoints = expectedControlPoints;
			m_DistanceType = distanceType;
		}

		public bool MatchPoints(out IList<GeoXYZDataPoint> matchedReferencePoints, out IList<GeoXYZDataPoint> matchedComparisonPoints,
			out IList<GeoXYZDataPoint> firstMatchingCountReferencePoints, out IList<GeoXYZDataPoint> firstMatchingCountComparisonPoints,
			out IList<int> matchedReferenceIndices, out IList<int> matchedComparisonIndices,
			out IList<int> firstMatchingReferenceIndices, out IList<int> firstMatchingComparisonIndices, out string errorMessage)
		{
			var pairs = new List<(int, int)>();
			if (CanMatch(m_ReferencePoints, m_ComparisonPoints, m_MinimumControlPoints, out errorMessage))
			{
				// Built once, so the distance tables are computed a single time for every
				// tolerance tried.
				var matcher = new ConstellationMatcher(m_ReferencePoints, m_ComparisonPoints, m_DistanceType == DistanceTypes.Horizontal);
				foreach (var tolerance in s_Tolerances)
				{
					// The search cannot be cancelled here; each tolerance runs a full search.
					pairs = matcher.Match(tolerance, m_ExpectedControlPoints, CancellationToken.None);
					if (pairs.Count >= m_MinimumControlPoints)
						break;
				}
				// When no tolerance reaches the minimum, pairs holds the result found at the
				// widest tolerance, 0.8.
				if (pairs.Count < m_MinimumControlPoints)
					errorMessage = $"Only {pairs.Count} points could be matched; at least {m_MinimumControlPoints} are needed.";
			}
			ConstellationMatcher.Output(pairs, m_ReferencePoints ?? new List<GeoXYZDataPoint>(), m_ComparisonPoints ?? new List<GeoXYZDataPoint>(), m_MinimumControlPoints,
				out matchedReferencePoints, out matchedComparisonPoints, out firstMatchingCountReferencePoints, out firstMatchingCountComparisonPoints,
				out matchedReferenceIndices, out matchedComparisonIndices, out firstMatchingReferenceIndices, out firstMatchingComparisonIndices);
			return string.IsNullOrEmpty(errorMessage);
		}

		/// <summary>
		/// At least two points are needed on each side because the matcher seeds each set from two
		/// pairs. A minimum of 0 or 1 becomes 2, while a minimum of 3 stays 3.
		/// </summary>
		internal static bool CanMatch(ICollection<GeoXYZDataPoint> reference, ICollection<GeoXYZDataPoint> comparison, uint minimum, out string errorMessage)
		{
			int needed = (int)Math.Max(minimum, 2);
			if (reference == null || comparison == null || reference.Count < needed || comparison.Count < needed)
			{
				// A null list is reported as holding 0 points.
				errorMessage = $"At least {needed} reference and {needed} comparison points are needed to match; there are {reference?.Count ?? 0} and {comparison?.Count ?? 0}.";
				return false;
			}
			// MatchPoints reads an empty message as success.
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// The bearing (degrees, clockwise from +Y, -180 to 180) of each point from the origin.
		/// </summary>
		public static List<double> AnglesBetweenPoints(IEnumerable<GeoXYZDataPoint> points)
		{
			// Passing X before Y to Atan2 measures the angle from +Y toward +X. For example, (1,
			// 1) gives 45, (1, 0) gives 90 and (0, -1) gives 180.
			return points.Select(p => Math.Atan2(p.X, p.Y) * 180 / Math.PI).ToList();
		}
	}
}
