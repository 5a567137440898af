/*
 * Holds, for each point of a cloud, running weighted colour sums and weights that subclasses fill
 * from image samples, and answers which points have received colour. Create picks the subclass
 * from the averaging method and attaches the optional weight threshold. SetColour then feeds
 * samples, and RetrieveRGB, the counting queries and IsWeightThresholdReachedForPoint read the
 * result. A point counts as coloured once the weight in its first channel column is above zero.
 */
using System;
using GarviTor.Spatial.PointClouds;
using MathNet.Spatial.Euclidean;
using OpenCvSharp;

namespace Colourisation.ColourAccumulators
{
	public enum ColourAveragingMethod
	{
		WeightedMean,
		WeightedGaussian,
		// The name the colourise tool gives the Gaussian choice (ColourByCumulativeGaussian).
		CumulativeGaussianAveraging = WeightedGaussian
	}
	
	public abstract class ColourAccumulator
	{
		/// <summary>
		/// Values outside the switch throw ArgumentException. CumulativeGaussianAveraging has
		/// WeightedGaussian's value, so it lands in that case.
		/// </summary>
		public static ColourAccumulator Create(ColourAveragingMethod method, int pointCount, double? accumulatedWeightingThreashold = null)
		{
			ColourAccumulator res;
			switch (method)
			{
				case ColourAveragingMethod.WeightedMean:
					res = new ColourByMean(pointCount);
					break;
				case ColourAveragingMethod.WeightedGaussian:
					res = new ColourByCumulativeGaussian(pointCount);
					break;
				default:
					throw new ArgumentException("Undefined colour accumulator method");
			} 
			
			res.WeightThreshold = accumulatedWeightingThreashold;
			return res;
		}

		protected double[,] AccumulatedRgb;
		protected double[,] AccumulatedWeight;
		/// <summary>
		/// Latched flag per point, set by WeightCheck; it stays false for every point while
		/// WeightThreshold is null.
		/// </summary>
		private bool[] m_WeightThresholdReached;
		public bool IsThisMultiThreadable { get; protected set; }
		public double? WeightThreshold { get; set; }

		public int PointCount { get; }

		public ColourAccumulator(int sizeOfArrays)
		{
			PointCount = sizeOfArrays;
			AccumulatedRgb = new double[sizeOfArrays, 3];
			AccumulatedWeight = new double[sizeOfArrays, 3];
			m_WeightThresholdReached = new bool[sizeOfArrays];
		}

		public bool IsWeightThresholdReachedForPoint(int pointIndex)
		{
			return m_WeightThresholdReached[pointIndex];
		}
		
		public bool AreAnyPointsColoured()
		{
			for (int i = 0; i < PointCount; i++)
			{
				if (IsPointColoured(i))
					return true;
			}

			return false;
		}

		public int[] RetrieveIndicesForColouredPoints()
		{
			// Sized for the case where every point is coloured, then trimmed to the count found,
			// so the result is in ascending index order with no gaps.
			int[] res = new int[PointCount];
			int numUniquePoints = 0;
			for (int i = 0; i < PointCount; i++)
			{
				if (IsPointColoured(i))
				{
					res[numUniquePoints] = i;
					numUniquePoints++;
				}
			}

			Array.Resize(ref res, numUniquePoints);
			return res;
		}

		public int CountOfColouredPoints()
		{
			int res = 0;
			for (int i = 0; i < PointCount; i++)
			{
				if (IsPointColoured(i))
					res++;
			}

			return res;
		}

		public void SetColour(int index, Vec3b bgr)
		{
			// Unweighted samples count with weight 1.
			SetColour(index, bgr, 1.0);
		}

		public abstract void SetColour(int index, Vec3b bgr, double weight);

		public abstract bool RetrieveRGB(int pointIndex, out ushort[] rgb);

		/// <summary>
		/// Compares only the channel-0 weight, and only when it is strictly greater than the
		/// threshold; e.g. with threshold 2 and unit samples, the flag is set on the third sample.
		/// </summary>
		protected void WeightCheck(int pointIndex)
		{
			if (WeightThreshold.HasValue)
			{
				if (AccumulatedWeight[pointIndex, 0] > WeightThreshold.Value)
					m_WeightThresholdReached[pointIndex] = true;
			}
		}

		protected bool IsPointColoured(int pointIndex)
		{
			return AccumulatedWeight[pointIndex, 0] > 0;
		}
	}
}
