/*
 * Selects the points for one camera frame by projecting every point within range onto a spherical
 * raster centred on the camera. For each raster cell it keeps only the nearest group of points, so
 * points behind a nearer surface are left out. FilterPoints runs three passes. A parallel pass
 * assigns each point a cell, records per-cell minimum distances and drops points beyond a
 * provisional cut-off. A second pass rechecks survivors against the final cut-off and groups them
 * by cell. A per-cell clustering of distances from the camera then keeps the cluster holding the
 * closest point. The passes share per-cell arrays indexed by row * WidthResolution + column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Colourisation.ColourAccumulators;
using Colourisation.Tools;
using static GarviTor.Connect.Viewer.ConnectImagePoseFile;
using GarviTor.Spatial.PointClouds;
using OpenCvSharp;

namespace Colourisation.Colouriser
{
	public class SpatialColouriser : ColouriserBase
	{
		public const int DefaultWidthResolution = 1800;
		public const double DefaultDepth = 0.01;
		public const double DefaultMaxDepth = 5.0;
		public const double DefaultClusterRadius = 0.02;

		public int WidthResolution { get; set; } = DefaultWidthResolution;
		/// <summary>
		/// Margin added to every point's distance to form the loose per-cell cut-off; it is removed
		/// again later for cells whose buffer zones are incomplete.
		/// </summary>
		public double MaxDepth { get; set; } = DefaultMaxDepth;
		/// <summary>
		/// Margin added to a point's distance when it sets a buffer-zone minimum, and to a cell's
		/// nearest distance when that cell's buffer zones are incomplete.
		/// </summary>
		public double Depth { get; set; } = DefaultDepth;
		/// <summary>
		/// Largest gap in distance from the camera that puts two points in the same cluster; chains
		/// of smaller gaps can join points that are further apart.
		/// </summary>
		public double ClusterRadius { get; set; } = DefaultClusterRadius;

		public int NumberOfFramesToProcessInParallel
		{
			get => base.NumberOfFramesToProcessInParallel;
			set => base.NumberOfFramesToProcessInParallel = value;
		}

		public ColourAveragingMethod AveragingMethod
		{
			get => base.AveragingMethod;
			set => base.AveragingMethod = value;
		}
		public double? ColourWeightingThreshold
		{
			get => base.ColourWeightingThreshold;
			set => base.ColourWeightingThreshold = value;
		}

		public SpatialColouriser(string imageBasePath, List<ImagePose> imagePoses, double[] xValues, double[] yValues,
			double[] zValues, Action<string> progressUpdate)
			: base(imageBasePath, imagePoses, xValues, yValues, zValues, progressUpdate)
		{
			m_ColouriserIsMultithreadable = true;
		}
		
		/// <summary>
		/// Lowers varToUpdate to newDistance without a lock, treating 0 as "no value yet". Each
		/// exchange hands back whatever was stored, and the loop writes that value back if it is
		/// smaller, so a lower value written by another thread in between is restored. For example,
		/// with 3 stored and a new value of 2, 2 is swapped in, 3 comes back and the loop ends. A 0
		/// coming back means the slot was unset, so the new value stands.
		/// </summary>
		private void UpdatePointDistance(double newDistance, ref double varToUpdate)
		{
			double newMin = newDistance;
			double oldMin = varToUpdate;
			if (oldMin == 0.0)
				oldMin = Double.MaxValue;
			while (newMin < oldMin)
			{
				oldMin = newMin;
				newMin = Interlocked.Exchange(ref varToUpdate, newMin);
				if (newMin == 0.0)
					break;
			}
		}

		protected override bool FilterPoints(FrameProperties frameProperties, out int[] retainedIndices,
			out int countOfRetainedIndices, out string errorMessage)
		{
			// Raster cells per radian: the full 2π of one angle spans WidthResolution columns, and
			// π of the other spans WidthResolution / 2 rows. With the default 1800, both ratios
			// are about 286.5.
			double rasterWidthAngularRatio = WidthResolution / (2 * Math.PI);
			double rasterHeightAngularRatio = WidthResolution / 2 / Math.PI;
			retainedIndices = null;
			countOfRetainedIndices = 0;

			// An empty cloud is the only case reported as failure.
			if (XValues.Length == 0)
			{
				retainedIndices = null;
				errorMessage = "Filtering was attempted on a point cloud containing no points";
				return false;
			}

			// Rows × columns of the raster, e.g. 1800 × 900 = 1,620,000 cells at the default
			// width.
			int maximumImageIndex = WidthResolution * (WidthResolution / 2);
			double bufferZonePercent = 10;
			double cellSize = 2 * Math.PI / WidthResolution;
			// The lowest and highest 10% of a cell's angular width form its buffer zones. At the
			// default width a cell is about 0.0035 rad, so each zone is about 0.00035 rad.
			double cellLowerAngularBufferZone = cellSize / 100 * bufferZonePercent;
			double cellUpperAngularBufferZone = cellSize - cellLowerAngularBufferZone;


			int[] countOfPointsPerCell = new int[maximumImageIndex];
			int[] rasterCellIndicesPerPoint = new int[XValues.Length];
			double[] minimumFilterDistancesPerCell = new double[maximumImageIndex];
			// Filled with prefix sums later, so each cell owns a contiguous slice of
			// groupedPoints.
			int[] startIndexPerCell = new int[maximumImageIndex];

			List<int> dictionaryOfPoints;
			int dictionarySize = 0;

			{
				double[] minimumPointDistancesPerCellThetaUpper = new double[maximumImageIndex];
				double[] minimumPointDistancesPerCellThetaLower = new double[maximumImageIndex];
				double[] minimumPointDistancesPerCellAzimuthUpper = new double[maximumImageIndex];
				double[] minimumPointDistancesPerCellAzimuthLower = new double[maximumImageIndex];

				// Cut-offs grow stricter as points arrive, so whether a point passes here depends
				// on processing order. The next pass rechecks every survivor against the final
				// cut-off.
				dictionaryOfPoints = Enumerable.Range(0, XValues.Length).AsParallel()
					.Where(pointIndex =>
					{
						double pointXTranslated = XValues[pointIndex] - frameProperties.CameraTranslationX;
						double pointYTranslated = YValues[pointIndex] - frameProperties.CameraTranslationY;
						double pointZTranslated = ZValues[pointIndex] - frameProperties.CameraTranslationZ;

						return PointUtilities.SqNorm(pointXTranslated, pointYTranslated, pointZTranslated) <=
						       MaxRangeSquared;
					})
					.Where(pointIndex =>
					{
						double pointXTranslated = XValues[pointIndex] - frameProperties.CameraTranslationX;
						double pointYTranslated = YValues[pointIndex] - frameProperties.CameraTranslationY;
						double pointZTranslated = ZValues[pointIndex] - frameProperties.CameraTranslationZ;

						int xImage, yImage;
						double sphereTheta, sphereAzimuth, radialDistance;

						ColouriserUtilities.DeriveImagePoints(pointXTranslated, pointYTranslated, pointZTranslated,
							rasterWidthAngularRatio, rasterHeightAngularRatio,
							out xImage, out yImage, out sphereTheta,
							out sphereAzimuth, out radialDistance);
						int rasterCellIndex = yImage * WidthResolution + xImage;
						// Written at the point's own index, so parallel threads never share the
						// slot.
						rasterCellIndicesPerPoint[pointIndex] = rasterCellIndex;
						double radialDistanceMax = radialDistance + MaxDepth;
						// Theta is tested against the angular band of row yImage and azimuth
						// against that of column xImage. A point inside a cell's lower or upper
						// 10% records its distance plus Depth as that zone's minimum.
						double xImageLowerBuffer = yImage * cellSize + cellLowerAngularBufferZone;
						double xImageUpperBuffer = yImage * cellSize + cellUpperAngularBufferZone;
						double yImageLowerBuffer = xImage * cellSize + cellLowerAngularBufferZone;
						double yImageUpperBuffer = xImage * cellSize + cellUpperAngularBufferZone;

						bool doSampleDepthCheck = false;
						bool allBufferZonesHavePoints;
						if (sphereTheta <= xImageLowerBuffer)
						{
							double radialDistanceMin = radialDistance + Depth;
							UpdatePointDistance(radialDistanceMin, ref minimumPointDistancesPerCellThetaLower[rasterCellIndex]);
							doSampleDepthCheck = true;
						}
						else if (sphereTheta >= xImageUpperBuffer)
						{
							double radialDistanceMin = radialDistance + Depth;
							UpdatePointDistance(radialDistanceMin, ref minimumPointDistancesPerCellThetaUpper[rasterCellIndex]);
							doSampleDepthCheck = true;
						}

						if (sphereAzimuth <= yImageLowerBuffer)
						{
							double radialDistanceMin = radialDistance + Depth;
							UpdatePointDistance(radialDistanceMin, ref minimumPointDistancesPerCellAzimuthLower[rasterCellIndex]);
							doSampleDepthCheck = true;
						}
						else if (sphereAzimuth >= yImageUpperBuffer)
						{
							double radialDistanceMin = radialDistance + Depth;
							UpdatePointDistance(radialDistanceMin, ref minimumPointDistancesPerCellAzimuthUpper[rasterCellIndex]);
							doSampleDepthCheck = true;
						}

						// True only once all four edge zones of the cell have recorded at least
						// one point.
						allBufferZonesHavePoints = minimumPointDistancesPerCellThetaLower[rasterCellIndex] > 0 &&
						                           minimumPointDistancesPerCellThetaUpper[rasterCellIndex] > 0 &&
						                           minimumPointDistancesPerCellAzimuthLower[rasterCellIndex] > 0 &&
						                           minimumPointDistancesPerCellAzimuthUpper[rasterCellIndex] > 0;
						// Every point offers its distance plus MaxDepth as a loose cut-off for its
						// cell.
						UpdatePointDistance(radialDistanceMax, ref minimumFilterDistancesPerCell[rasterCellIndex]);
						// With all four zones filled, the cut-off is capped at the largest of the
						// four zone minima. E.g. zone minima 3.01, 3.05, 3.02 and 3.04 cap the
						// cell at 3.05, so a point at 3.2 is dropped even though the nearest point
						// at 3.0 allows 8.
						if (doSampleDepthCheck && allBufferZonesHavePoints)
						{
							double a1 = Math.Max(minimumPointDistancesPerCellThetaLower[rasterCellIndex],
								minimumPointDistancesPerCellThetaUpper[rasterCellIndex]);
							double a2 = Math.Max(minimumPointDistancesPerCellAzimuthLower[rasterCellIndex],
								minimumPointDistancesPerCellAzimuthUpper[rasterCellIndex]);
							double maxMinDist = Math.Max(a1, a2);
							UpdatePointDistance(maxMinDist, ref minimumFilterDistancesPerCell[rasterCellIndex]);
						}

						return radialDistance <= minimumFilterDistancesPerCell[rasterCellIndex];
					}).Select(pointIndex =>
					{
						// Counts survivors per cell to size the slices of groupedPoints.
						Interlocked.Increment(ref countOfPointsPerCell[rasterCellIndicesPerPoint[pointIndex]]);
						return pointIndex;
					}).ToList();

				// Turns the counts into start offsets and resets each count to 0, so it can serve
				// as a fill cursor in the next pass.
				for (int i = 0; i < maximumImageIndex; i++)
				{
					if (countOfPointsPerCell[i] > 0)
					{
						startIndexPerCell[i] = dictionarySize;
						dictionarySize += countOfPointsPerCell[i];
						countOfPointsPerCell[i] = 0;
						if (minimumPointDistancesPerCellThetaLower[i] == 0 ||
						    minimumPointDistancesPerCellThetaUpper[i] == 0 ||
						    minimumPointDistancesPerCellAzimuthLower[i] == 0 ||
						    minimumPointDistancesPerCellAzimuthUpper[i] == 0)
						{
							// In this branch the zone cap never ran, so the cut-off is the nearest
							// distance plus MaxDepth. Swapping MaxDepth for Depth leaves nearest +
							// Depth, e.g. 3.0 + 5.0 becomes 3.0 + 0.01 = 3.01.
							minimumFilterDistancesPerCell[i] = minimumFilterDistancesPerCell[i] - MaxDepth + Depth;
						}
					}
				}
			} //garbage collection of the minimum point distances

			// Sized from the provisional count. The recheck can keep fewer points, leaving unused
			// slots at the end of a cell's slice that the per-cell counts exclude.
			int[] groupedPoints = new int[dictionarySize];
			dictionaryOfPoints.AsParallel()
				.Where(pointIndex =>
				{
					double pointXTranslated = XValues[pointIndex] - frameProperties.CameraTranslationX;
					double pointYTranslated = YValues[pointIndex] - frameProperties.CameraTranslationY;
					double pointZTranslated = ZValues[pointIndex] - frameProperties.CameraTranslationZ;

					double closestAllowableDistance = minimumFilterDistancesPerCell[rasterCellIndicesPerPoint[pointIndex]];
					// Compared as squares to avoid a square root per point.
					closestAllowableDistance *= closestAllowableDistance;
					return PointUtilities.SqNorm(pointXTranslated, pointYTranslated, pointZTranslated) <=
					       closestAllowableDistance;
				}).ForAll(pointIndex =>
				{
					int rasterCellIndex = rasterCellIndicesPerPoint[pointIndex];
					// Increment returns the new count, so the first point of a cell lands at its
					// start offset.
					int arrayIndex = Interlocked.Increment(ref countOfPointsPerCell[rasterCellIndex]);
					groupedPoints[startIndexPerCell[rasterCellIndex] + arrayIndex - 1] = pointIndex;
				});

			// When nothing passed, retainedIndices stays null with a count of 0, yet the method
			// still reports success.
			if (dictionaryOfPoints.Count > 0)
			{
				// Cells whose points all failed the recheck have a count of 0 and are skipped.
				retainedIndices = Enumerable.Range(0, maximumImageIndex).Where(x => countOfPointsPerCell[x] > 0).AsParallel()
					.SelectMany(x =>
					{
						int numberOfPoints = countOfPointsPerCell[x];
						int startPointIndex = startIndexPerCell[x];
						int[] clusterIndices = new int[numberOfPoints];
						double[] distances = new double[numberOfPoints];

						// Cluster labels start at 1 because 0 marks a point not yet assigned.
						int currentClusterIndex = 1;
						clusterIndices[0] = currentClusterIndex;
						currentClusterIndex++;

						int closestPointIndex = 0;
						{
							int pointIndex = groupedPoints[startPointIndex];
							double xTranslate = XValues[pointIndex] - frameProperties.CameraTranslationX;
							double yTranslate = YValues[pointIndex] - frameProperties.CameraTranslationY;
							double zTranslate = ZValues[pointIndex] - frameProperties.CameraTranslationZ;
							distances[0] = PointUtilities.Norm(xTranslate, yTranslate, zTranslate);
						}

						for (int i = 1; i < numberOfPoints; i++)
						{
							int pointIndex = groupedPoints[startPointIndex + i];
							double xTranslate = XValues[pointIndex] - frameProperties.CameraTranslationX;
							double yTranslate = YValues[pointIndex] - frameProperties.CameraTranslationY;
							double zTranslate = ZValues[pointIndex] - frameProperties.CameraTranslationZ;
							distances[i] = PointUtilities.Norm(xTranslate, yTranslate, zTranslate);
							double distanceFromCamera = distances[i];
							// Strictly less, so among equal distances the earliest point stays the
							// closest.
							if (distanceFromCamera < distances[closestPointIndex])
							{
								closestPointIndex = i;
							}

							// Single-linkage grouping on distance from the camera alone. The point
							// joins the first earlier point within ClusterRadius, and each further
							// match with another label merges the two by rewriting the larger
							// label to the smaller across points 0..i. E.g. radius 0.02 with
							// distances 3.00, 3.05, 3.015 and 3.033 gives labels 1, 2, 1; the last
							// point then matches both 3.05 and 3.015, merging all four into
							// cluster 1.
							int changeClusterIndex = 0;
							for (int j = 0; j < i; j++)
							{
								int localIndex = clusterIndices[j];
								if (changeClusterIndex != localIndex &&
								    Math.Abs(distanceFromCamera - distances[j]) < ClusterRadius)
								{
									if (changeClusterIndex == 0)
									{
										clusterIndices[i] = localIndex;
										changeClusterIndex = localIndex;
									}
									else
									{
										int minChangeIndex = localIndex;
										int toSetIndex = changeClusterIndex;
										if (localIndex < changeClusterIndex)
										{
											minChangeIndex = changeClusterIndex;
											toSetIndex = localIndex;
										}

										for (int k = 0; k <= i; k++)
										{
											if (clusterIndices[k] == minChangeIndex)
												clusterIndices[k] = toSetIndex;
										}
										changeClusterIndex = toSetIndex;
									}
								}
							}

							// No earlier point was within range, so the point starts a new
							// cluster.
							if (clusterIndices[i] == 0)
							{
								clusterIndices[i] = currentClusterIndex;
								currentClusterIndex++;
							}
						}

						// Only the cluster holding the nearest point is kept for the cell; in the
						// example above, without the 3.033 point, the 3.05 point would be dropped.
						int closestClusterIndexToTheCamera = clusterIndices[closestPointIndex];
						return Enumerable.Range(0, numberOfPoints)
							.Where(i => clusterIndices[i] == closestClusterIndexToTheCamera)
							.Select(i => groupedPoints[startPointIndex + i]);
					}).ToArray();
				countOfRetainedIndices = retainedIndices.Length;
			}
			
			errorMessage = string.Empty;
			return true;
		}
	}
}
