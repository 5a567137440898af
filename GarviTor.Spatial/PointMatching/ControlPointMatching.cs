/*
 * Matches two point sets at a single caller-given distance threshold, always using 3D distances.
 * MatchPoints first checks the threshold and then PointMatching.CanMatch. After that it runs one
 * ConstellationMatcher search, and cancelling that search yields an empty result.
 * ConstellationMatcher.Output runs on every path, so every out list is filled even when matching
 * fails. Success is signalled by the error message being left empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarviTor.Spatial.PointMatching
{
	/// <summary>
	/// Pairs reference and comparison points by the shape they make, taking two pairs as
	/// consistent when their distances differ by no more than the match threshold.
	/// </summary>
	public class ControlPointMatching
	{
		private readonly List<GeoXYZDataPoint> m_ReferencePoints;
		private readonly List<GeoXYZDataPoint> m_ComparisonPoints;
		private readonly uint m_MinimumControlPoints;
		private readonly double m_MatchThreshold;
		private readonly uint? m_ExpectedControlPoints;

		public ControlPointMatching(IEnumerable<GeoXYZDataPoint> referencePoints, IEnumerable<GeoXYZDataPoint> comparisonPoints, uint minimumControlPoints,
			double matchThreshold, uint? expectedControlPoints = null)
		{
			// The inputs are copied once; a null input stays null and is rejected by CanMatch.
			m_ReferencePoints = referencePoints?.ToList();
			m_ComparisonPoints = comparisonPoints?.ToList();
			m_MinimumControlPoints = minimumControlPoints;
			m_MatchThreshold = matchThreshold;
			m_ExpectedControlPoints = expectedControlPoints;
		}

		/// <summary>
		/// False, with the reason, when fewer than the minimum number of points pair up or the
		/// matching is cancelled.
		/// </summary>
		public bool MatchPoints(CancellationToken cancellationToken, out IList<GeoXYZDataPoint> matchedReferencePoints, out IList<GeoXYZDataPoint> matchedComparisonPoints,
			out IList<GeoXYZDataPoint> firstMatchingCountReferencePoints, out IList<GeoXYZDataPoint> firstMatchingCountComparisonPoints,
			out IList<int> matchedReferenceIndices, out IList<int> matchedComparisonIndices,
			out IList<int> firstMatchingReferenceIndices, out IList<int> firstMatchingComparisonIndices, out string errorMessage)
		{
			var pairs = new List<(int, int)>();
			// Written as !(x > 0) so that NaN is rejected as well as zero and negative values.
			if (!(m_MatchThreshold > 0))
				errorMessage = $"The match threshold ({m_MatchThreshold}) must be above zero.";
			else if (PointMatching.CanMatch(m_ReferencePoints, m_ComparisonPoints, m_MinimumControlPoints, out errorMessage))
			{
				try
				{
					// false selects 3D distances. A set expected count lets the search stop as
					// soon as that many points pair up.
					pairs = new ConstellationMatcher(m_ReferencePoints, m_ComparisonPoints, false).Match(m_MatchThreshold, m_ExpectedControlPoints, cancellationToken);
					// Too few pairs are still returned through the outputs, but the method then
					// returns false.
					if (pairs.Count < m_MinimumControlPoints)
						errorMessage = $"Only {pairs.Count} points could be matched within {m_MatchThreshold}; at least {m_MinimumControlPoints} are needed.";
				}
				catch (System.OperationCanceledException)
				{
					// Any partial result is dropped, so a cancelled run returns empty lists.
					pairs.Clear();
					errorMessage = "Point matching was cancelled.";
				}
			}
			// Null inputs are swapped for empty lists; pairs is empty on those paths, so nothing
			// is indexed.
			ConstellationMatcher.Output(pairs, m_ReferencePoints ?? new List<GeoXYZDataPoint>(), m_ComparisonPoints ?? new List<GeoXYZDataPoint>(), m_MinimumControlPoints,
				out matchedReferencePoints, out matchedComparisonPoints, out firstMatchingCountReferencePoints, out firstMatchingCountComparisonPoints,
				out matchedReferenceIndices, out matchedComparisonIndices, out firstMatchingReferenceIndices, out firstMatchingComparisonIndices);
			// CanMatch leaves the message empty, and any later failure overwrites it, so an empty
			// message means success.
			return string.IsNullOrEmpty(errorMessage);
		}
	}
}
