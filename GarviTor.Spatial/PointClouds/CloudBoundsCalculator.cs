/*
 * Finds the X and Y extents of a cloud of points. The constructor sorts the X and Y coordinates
 * once into two arrays. Each bounds query then trims a share of values from both ends of the
 * matching array and reads the first and last remaining values through GetBoundsFromSorted, so
 * queries with different percentages reuse the same sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.PointClouds
{
	/// <summary>
	/// X and Y extents of a cloud, either of all its points or with a percentage of the points
	/// at the extremes left out (half at each end).
	/// </summary>
	public class CloudBoundsCalculator
	{
		private readonly double[] m_SortedX;
		private readonly double[] m_SortedY;

		public CloudBoundsCalculator(IEnumerable<Vector<double>> points)
		{
			// The points are listed once because they are enumerated twice, once for X and once
			// for Y.
			var list = points.ToList();
			m_SortedX = list.Select(p => p[0]).OrderBy(x => x).ToArray();
			m_SortedY = list.Select(p => p[1]).OrderBy(y => y).ToArray();
		}

		/// <summary>
		/// A percentage of 0 gives a skip of 0, so these overloads cover every point.
		/// </summary>
		public bool GetXBounds(ref double minimum, ref double maximum, ref string errorMessage) => GetBounds(m_SortedX, 0, ref minimum, ref maximum, ref errorMessage);

		public bool GetYBounds(ref double minimum, ref double maximum, ref string errorMessage) => GetBounds(m_SortedY, 0, ref minimum, ref maximum, ref errorMessage);

		public bool GetXBounds(double outlierPercentageIgnored, ref double minimum, ref double maximum, ref string errorMessage) => GetBounds(m_SortedX, outlierPercentageIgnored, ref minimum, ref maximum, ref errorMessage);

		public bool GetYBounds(double outlierPercentageIgnored, ref double minimum, ref double maximum, ref string errorMessage) => GetBounds(m_SortedY, outlierPercentageIgnored, ref minimum, ref maximum, ref errorMessage);

		/// <summary>
		/// The first and last of values sorted in ascending order.
		/// </summary>
		public static bool GetBoundsFromSorted(IList<double> sortedValues, out double minimum, out double maximum, out string errorMessage)
		{
			// Zeroed first because out parameters need values on the failure path too.
			minimum = maximum = 0;
			if (sortedValues == null || sortedValues.Count == 0)
			{
				errorMessage = "No points to find the bounds of.";
				return false;
			}
			minimum = sortedValues[0];
			maximum = sortedValues[sortedValues.Count - 1];
			errorMessage = string.Empty;
			return true;
		}

		private static bool GetBounds(double[] sorted, double outlierPercentageIgnored, ref double minimum, ref double maximum, ref string errorMessage)
		{
			if (outlierPercentageIgnored < 0 || outlierPercentageIgnored >= 100)
			{
				errorMessage = $"The percentage of outliers to ignore must be from 0 up to 100: {outlierPercentageIgnored}";
				return false;
			}
			// For example, 10 values at 25 percent give floor(250 / 200) = 1 value skipped at each
			// end, leaving 8. Since the percentage is under 100, the skip stays below half, so the
			// segment is never negative. An empty cloud gives an empty segment, which reports an
			// error.
			int skip = (int)Math.Floor(sorted.Length * outlierPercentageIgnored / 200);
			if (!GetBoundsFromSorted(new ArraySegment<double>(sorted, skip, sorted.Length - 2 * skip), out var min, out var max, out var error))
			{
				errorMessage = error;
				return false;
			}
			minimum = min;
			maximum = max;
			return true;
		}
	}
}
