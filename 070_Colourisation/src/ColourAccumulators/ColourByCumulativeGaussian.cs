/*
 * Averages colour samples per point while down-weighting samples that do not fit the colours
 * already seen. Each channel keeps an ordinary weighted sum, sum of squares and weight, which
 * define a normal distribution, plus a separate robust sum and weight from which the reported
 * colour is taken. The first sample for a point seeds both sets. Each later sample adds to the
 * robust totals in proportion to that distribution's density at the sample, and the earlier robust
 * totals are rescaled by how the density at the previous robust mean changed. The updates write
 * several arrays without synchronisation, and the class marks itself as not multithreadable.
 */
using System;
using MathNet.Numerics.Distributions;
using OpenCvSharp;

namespace Colourisation.ColourAccumulators
{
	public class ColourByCumulativeGaussian : ColourAccumulator
	{
		private double[,] m_AccumulatedSquaredRgbs;
		private double[,] m_RobustAccumulatedRgb;
		private double[,] m_RobustAccumulatedWeight;

		public ColourByCumulativeGaussian(int sizeOfArrays) : base(sizeOfArrays)
		{
			m_AccumulatedSquaredRgbs = new double[sizeOfArrays, 3];
			m_RobustAccumulatedRgb = new double[sizeOfArrays, 3];
			m_RobustAccumulatedWeight = new double[sizeOfArrays, 3];
			IsThisMultiThreadable = false;
		}

		public override void SetColour(int index, Vec3b bgr, double weight)
		{
			// Non-positive weights are dropped, so a point counts as coloured only after receiving
			// positive weight.
			if (weight <= 0)
				return;
			GaussianCumulativeAveraging(index, bgr, weight);
		}

		public override bool RetrieveRGB(int pointIndex, out ushort[] rgb)
		{
			if (!IsPointColoured(pointIndex))
			{
				rgb = null;
				return false;
			}

			// The ushort cast truncates the robust mean toward zero, e.g. 127.9 becomes 127.
			rgb = new ushort[] {(ushort) RobustMean(pointIndex, 0), (ushort) RobustMean(pointIndex, 1), (ushort) RobustMean(pointIndex, 2)};
			return true;
		}

		private void GaussianCumulativeAveraging(int pointIndex, Vec3b bgr, double weight)
		{
			// Channel 0 receives bgr[2] because Vec3b arrives in BGR order, so the arrays hold
			// RGB.
			if (IsPointColoured(pointIndex))
			{
				GaussianCumulativeAveraging(pointIndex, 0, bgr[2], weight);
				GaussianCumulativeAveraging(pointIndex, 1, bgr[1], weight);
				GaussianCumulativeAveraging(pointIndex, 2, bgr[0], weight);
			}
			else
			{
				InitialiseGaussianCumulative(pointIndex, 0, bgr[2], weight);
				InitialiseGaussianCumulative(pointIndex, 1, bgr[1], weight);
				InitialiseGaussianCumulative(pointIndex, 2, bgr[0], weight);
			}

			WeightCheck(pointIndex);
		}

		private void InitialiseGaussianCumulative(int pointIndex, int colourIndex, int colour, double weight)
		{
			AccumulatedRgb[pointIndex, colourIndex] = weight * colour;
			m_AccumulatedSquaredRgbs[pointIndex, colourIndex] = AccumulatedRgb[pointIndex, colourIndex] * colour;
			AccumulatedWeight[pointIndex, colourIndex] = weight;
			m_RobustAccumulatedRgb[pointIndex, colourIndex] = AccumulatedRgb[pointIndex, colourIndex];
			m_RobustAccumulatedWeight[pointIndex, colourIndex] = weight;
		}

		private void GaussianCumulativeAveraging(int pointIndex, int colourIndex, int colour, double weight)
		{
			double averageValueBeforeUpdate = RobustMean(pointIndex, colourIndex);
			// Density of the old robust mean under the distribution before this sample. It becomes
			// the denominator of likelihoodRatio, so it must be taken before the update block
			// below.
			double likelihoodOfCurrentAverage = LikeliHood(pointIndex, colourIndex).Density(averageValueBeforeUpdate);

			{
				double weightedValue = weight * colour;
				AccumulatedRgb[pointIndex, colourIndex] += weightedValue;
				m_AccumulatedSquaredRgbs[pointIndex, colourIndex] += weightedValue * colour;
				AccumulatedWeight[pointIndex, colourIndex] += weight;
			}

			Normal likeliHoodOfAverageBeforeUpdate = LikeliHood(pointIndex, colourIndex);
			// Evaluated under the distribution after the sample was added, despite the variable
			// name; multiplying by weight makes a heavier sample count more.
			double likelihoodOfColour = likeliHoodOfAverageBeforeUpdate.Density(colour) * weight;
			// Above 1 when the new sample makes the previous robust mean more likely, boosting the
			// earlier robust totals, and below 1 when it makes that mean less likely.
			double likelihoodRatio = likeliHoodOfAverageBeforeUpdate.Density(averageValueBeforeUpdate) /
			                         likelihoodOfCurrentAverage;
			double likelihoodRatioTimesLastAverage = likelihoodRatio * m_RobustAccumulatedRgb[pointIndex, colourIndex];
			double likelihoodRatioTimesLastWeight = likelihoodRatio * m_RobustAccumulatedWeight[pointIndex, colourIndex];

			m_RobustAccumulatedRgb[pointIndex, colourIndex] = likelihoodRatioTimesLastAverage + likelihoodOfColour * colour;
			m_RobustAccumulatedWeight[pointIndex, colourIndex] = likelihoodRatioTimesLastWeight + likelihoodOfColour;
		}

		private Normal LikeliHood(int pointIndex, int colourIndex)
		{
			double variance = Variance(pointIndex, colourIndex);
			// A single sample or identical samples give zero variance, or a slightly negative
			// value from rounding, which the normal cannot take, so it is raised to the smallest
			// positive double.
			if (variance < double.Epsilon)
				variance = double.Epsilon;
			return Normal.WithMeanVariance(Mean(pointIndex, colourIndex), variance);
		}

		private double RobustMean(int pointIndex, int colourIndex)
		{
			return m_RobustAccumulatedRgb[pointIndex, colourIndex] / m_RobustAccumulatedWeight[pointIndex, colourIndex];
		}

		private double Mean(int pointIndex, int colourIndex)
		{
			return AccumulatedRgb[pointIndex, colourIndex] / AccumulatedWeight[pointIndex, colourIndex];
		}

		private double Variance(int pointIndex, int colourIndex)
		{
			// E[x²] − mean²; e.g. unit-weight samples 10 and 20 give 500 / 2 − 15² = 25.
			return m_AccumulatedSquaredRgbs[pointIndex, colourIndex] / AccumulatedWeight[pointIndex, colourIndex] -
			       Math.Pow(Mean(pointIndex, colourIndex), 2);
		}
	}
}
