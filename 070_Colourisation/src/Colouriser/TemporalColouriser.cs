/*
 * Assigns points to frames by capture time rather than by geometry. The constructor orders the
 * chosen point indices by GPS time and estimates how many points fall in one frame. FilterPoints
 * then advances a single cursor through that order, taking every point up to the time midway to
 * the next frame and dropping those beyond MaxRangeSquared from the camera. Because the cursor
 * only moves forward and each point is taken once, frames must be filtered one at a time in
 * ascending frame order, and the colouriser marks itself as not multithreadable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Colourisation.ColourAccumulators;
using Colourisation.Tools;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.Spatial.PointClouds;

namespace Colourisation.Colouriser
{
	public class TemporalColouriser : ColouriserBase
	{
		private readonly double[] m_GpsTime;
		private readonly int m_PointsInFrameInitialEstimate;
		private int m_CurrentPointIncrement;
		private int[] m_IndicesToUse;

		public TemporalColouriser(string imageBasePath, List<ImagePose> imagePoses,
			double[] xValues, double[] yValues, double[] zValues, double[] gpsTime, Action<string> progressUpdate)
			: this(imageBasePath, imagePoses, xValues, yValues, zValues, gpsTime, Enumerable.Range(0, xValues.Length).ToArray(), progressUpdate)
		{
		}

		public TemporalColouriser(string imageBasePath, List<ImagePose> imagePoses, double[] xValues, double[] yValues, double[] zValues, double[] gpsTime, int[] indicesToUse, Action<string> progressUpdate)
			: base(imageBasePath, imagePoses, xValues, yValues, zValues, progressUpdate)
		{
			m_ColouriserIsMultithreadable = false;
			m_GpsTime = gpsTime;

			// OrderBy is stable, so points with equal times keep their input order.
			m_IndicesToUse = indicesToUse.Select((x, i) => (x, gpsTime[x])).OrderBy(x => x.Item2).Select(x => x.x).ToArray();

			if (imagePoses.Count > 1)
			{
				int pointIndex = 0;
				// Skips points earlier than the first pose, then counts those up to the second
				// pose's time. The count is padded by half, e.g. 1000 points give a list capacity
				// of 1500.
				for (; pointIndex < m_IndicesToUse.Length && m_GpsTime[m_IndicesToUse[pointIndex]] < imagePoses[0].Time; pointIndex++)
				{
				}

				for (; pointIndex < m_IndicesToUse.Length && m_GpsTime[m_IndicesToUse[pointIndex]] <= imagePoses[1].Time; pointIndex++)
				{
					m_PointsInFrameInitialEstimate++;
				}

				m_PointsInFrameInitialEstimate = (int) (m_PointsInFrameInitialEstimate * 1.5);
			}
			else
			{
				// With fewer than two poses there is no interval to measure, so lists start with
				// no reserved capacity.
				m_PointsInFrameInitialEstimate = 0;
			}
		}

		protected override bool FilterPoints(FrameProperties frameProperties, out int[] retainedIndices,
			out int countOfRetainedIndices, out string errorMessage)
		{
			double timeToIncrementTo = TimeToIncrementTo(frameProperties.FrameIndex);
			PointIncrementor(timeToIncrementTo, ref m_CurrentPointIncrement, out retainedIndices, out countOfRetainedIndices);

			if (countOfRetainedIndices > 0)
			{
				int totalNumberOfIndices = countOfRetainedIndices;
				countOfRetainedIndices = 0;
				// Compacts the in-range indices to the front of the same array; entries past
				// countOfRetainedIndices are left over and must be ignored.
				for (int i = 0; i < totalNumberOfIndices; i++)
				{
					int pointIndex = retainedIndices[i];
					double pointXTranslated = XValues[pointIndex] - frameProperties.CameraTranslationX;
					double pointYTranslated = YValues[pointIndex] - frameProperties.CameraTranslationY;
					double pointZTranslated = ZValues[pointIndex] - frameProperties.CameraTranslationZ;

					if (PointUtilities.SqNorm(pointXTranslated, pointYTranslated, pointZTranslated) > MaxRangeSquared)
						continue;

					retainedIndices[countOfRetainedIndices] = pointIndex;
					countOfRetainedIndices++;
				}
			}
			
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// Frame times 10, 12 and 15 give cut-offs 11, 13.5 and 16.5. Each cut-off is the midpoint
		/// to the next frame, or for the last frame its time plus half the previous gap; a lone
		/// frame gets its time plus 0.5. Points before the first frame's time fall into frame 0,
		/// and points after the last cut-off are never used.
		/// </summary>
		private double TimeToIncrementTo(int currentFrameIndex)
		{
			double currentFrameTime = ImagePoses[currentFrameIndex].Time;
			int nextFrameIndex = currentFrameIndex + 1;
			if (nextFrameIndex == ImagePoses.Count)
			{
				if (ImagePoses.Count == 1)
					return currentFrameTime + 0.5;
				return currentFrameTime + (currentFrameTime - ImagePoses[currentFrameIndex - 1].Time) * 0.5;
			}
			
			return (ImagePoses[nextFrameIndex].Time + currentFrameTime) * 0.5;
		}

		private void PointIncrementor(double timeToIncrementTo, ref int currentPointIncrement, out int[] filteredIndices, out int filteredIndicesCount)
		{
			int totalNumberOfPoints = m_IndicesToUse.Length;
			// Capacity is only a hint; more points than estimated just make the list grow.
			List<int> outputIndices = new List<int>(m_PointsInFrameInitialEstimate);
			while (currentPointIncrement < totalNumberOfPoints && m_GpsTime[m_IndicesToUse[currentPointIncrement]] <= timeToIncrementTo)
			{
				outputIndices.Add(m_IndicesToUse[currentPointIncrement]);
				currentPointIncrement++;
			}

			filteredIndices = outputIndices.ToArray();
			filteredIndicesCount = filteredIndices.Length;
		}
	}
}
