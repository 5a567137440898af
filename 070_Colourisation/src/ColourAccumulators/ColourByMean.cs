/*
 * Averages colour samples per point as a plain weighted mean of each RGB channel, with every
 * update made through ThreadingExtensions.Add so the class can flag itself multithreadable.
 */
using GarviTor.General.Threading;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;
using OpenCvSharp;

namespace Colourisation.ColourAccumulators
{
	public class ColourByMean : ColourAccumulator
	{
		public ColourByMean(int sizeOfArrays) : base(sizeOfArrays)
		{
			IsThisMultiThreadable = true;
		}

		public override void SetColour(int index, Vec3b bgr, double weight)
		{
			if (weight <= 0)
				return;
			CumulativeMean(index, bgr, weight);
		}

		public override bool RetrieveRGB(int pointIndex, out ushort[] rgb)
		{
			if (!IsPointColoured(pointIndex))
			{
				rgb = null;
				return false;
			}

			rgb = new ushort[] {(ushort) Mean(pointIndex, 0), (ushort) Mean(pointIndex, 1), (ushort) Mean(pointIndex, 2)};
			return true;
		}

		private void CumulativeMean(int pointIndex, Vec3b bgr, double weight)
		{
			// Each sum is updated by reference through ThreadingExtensions.Add. bgr is read in
			// reverse so that channel 0 holds red.
			ThreadingExtensions.Add(ref AccumulatedRgb[pointIndex, 0], weight * bgr[2]);
			ThreadingExtensions.Add(ref AccumulatedRgb[pointIndex, 1], weight * bgr[1]);
			ThreadingExtensions.Add(ref AccumulatedRgb[pointIndex, 2], weight * bgr[0]);
			// Only the channel-0 weight column is kept, and Mean divides all three channels by it;
			// e.g. red 100 at weight 1 and 200 at weight 3 gives (100 + 600) / 4 = 175.
			ThreadingExtensions.Add(ref AccumulatedWeight[pointIndex, 0], weight);

			WeightCheck(pointIndex);
		}

		private double Mean(int pointIndex, int colourIndex)
		{
			return AccumulatedRgb[pointIndex, colourIndex] / AccumulatedWeight[pointIndex, 0];
		}
	}
}
