using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.General.Comparers;
using GarviTor.Maths.NumberTheory;
using GarviTor.Spatial;
using GarviTor.Spatial.Rasters;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;

namespace GarviTor.Tools.Flash.Common.Flash;

public class EquirectangularResampling
{
	public const double DefaultEdgeDetectionRangeThreshold = 0.05;

	public const int DefaultMaxWindowSize = 6;

	private const double s_DepthSortRange = 0.05;

	public double EdgeDetectionRangeThreshold { get; set; } = 0.05;

	public int MaxWindowSize { get; set; } = 6;

	private GarviTor.Spatial.Rasters.PanoramicRasterProperties m_RasterProperties = null;

	private FlashedData m_FlashedResults = null;

	public EquirectangularResampling(GarviTor.Spatial.Rasters.PanoramicRasterProperties rasterProperties, FlashedData flashedResults)
	{
		m_RasterProperties = rasterProperties;
		m_FlashedResults = flashedResults;
	}

	public void Resample(PointCloudData reader, int[] readerIndicesToUse, List<int>[,] indexDepthMap, PointCloudData depthMapData, ref List<(int height, int width)> populatedCells)
	{
		// A non-null list asks for tracking. It is replaced by a fresh list that holds every cell
		// written by this call.
		bool num = populatedCells != null;
		if (num)
		{
			populatedCells = new List<(int, int)>();
		}
		for (int i = 0; i < m_RasterProperties.Height; i++)
		{
			for (int j = 0; j < m_RasterProperties.Width; j++)
			{
				if (!GetPointIndices(i, j, indexDepthMap, out var pointIndices))
				{
					continue;
				}
				if (pointIndices.Count > 1)
				{
					GetMinMax(pointIndices, depthMapData.SphericalRange, out var min, out var max);
					if (max - min > EdgeDetectionRangeThreshold)
					{
						// When the cell spans an edge, the far points are dropped so the median
						// comes from the nearest surface. For ranges 2.00, 2.03 and 5.10, only
						// 2.00 and 2.03 remain.
						pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= min + 0.05).ToList();
					}
				}
				UpdateResultsWithMedianPoint(i, j, depthMapData, reader, pointIndices.ToArray(), readerIndicesToUse);
				if (num)
				{
					populatedCells.Add((i, j));
				}
			}
		}
	}

	public void ResampleUsingTemplateData(PointCloudData reader, int[] readerIndicesToUse, List<int>[,] indexDepthMap, PointCloudData depthMapData, List<int>[,] templateIndexDepthMap, PointCloudData templateDepthMapData, ref List<(int height, int width)> populatedCells)
	{
		// Builds the square rings around a cell, one list per size up to MaxWindowSize. Ring i
		// holds 8*i offsets, so ring 1 has the 8 direct neighbours.
		List<List<(int heightOffset, int widthOffset)>> list = new List<List<(int, int)>>();
		for (int i = 1; i <= MaxWindowSize; i++)
		{
			List<(int, int)> list2 = new List<(int, int)>();
			for (int j = -i; j <= i; j++)
			{
				list2.Add((j, -i));
				list2.Add((j, i));
			}
			for (int k = -i + 1; k <= i - 1; k++)
			{
				list2.Add((-i, k));
				list2.Add((i, k));
			}
			list.Add(list2);
		}
		bool num = populatedCells != null;
		double[,] distances = new double[m_RasterProperties.Height, m_RasterProperties.Width];
		if (num)
		{
			populatedCells = new List<(int, int)>();
		}
		for (int l = 0; l < m_RasterProperties.Height; l++)
		{
			for (int m = 0; m < m_RasterProperties.Width; m++)
			{
				if (!GetPointIndices(l, m, indexDepthMap, out var pointIndices))
				{
					continue;
				}
				if (templateIndexDepthMap[l, m] == null)
				{
					double num2 = double.MaxValue;
					double num3 = double.MinValue;
					int num4 = 0;
					double num5 = 0.0;
					for (int n = 0; n < MaxWindowSize; n++)
					{
						foreach (var item in list[n])
						{
							// Offsets wrap in both directions, so a search past the first or last
							// row or column continues on the opposite side.
							int num6 = ModularArithmetic.ModularReduction(l + item.heightOffset, m_RasterProperties.Height);
							int num7 = ModularArithmetic.ModularReduction(m + item.widthOffset, m_RasterProperties.Width);
							if (UpdateDistances(num6, num7, templateIndexDepthMap, templateDepthMapData, ref distances))
							{
								double num8 = distances[num6, num7];
								if (num3 < num8)
								{
									num3 = num8;
								}
								if (num2 > num8)
								{
									num2 = num8;
								}
								num5 += num8;
								num4++;
							}
						}
						// Stop at the first ring that has any template value, so the nearest
						// neighbours decide the reference.
						if (num4 != 0)
						{
							break;
						}
					}
					// No template data within MaxWindowSize rings leaves this cell unpopulated.
					if (num4 == 0)
					{
						continue;
					}
					double num9 = num3 - num2;
					double num10 = 0.0;
					// If the neighbours agree exactly or straddle an edge, the nearest one is the
					// reference; otherwise it is their mean. For 3.00 and 3.02, the mean is 3.01,
					// so points from 2.96 to 3.06 are kept.
					if (num9 == 0.0 || num9 > EdgeDetectionRangeThreshold)
					{
						num10 = num2;
					}
					else
					{
						num10 = num5 / num4;
					}
					double minTemplateDistance = num10 - 0.05;
					double maxTemplateDistance = num10 + 0.05;
					pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= maxTemplateDistance && depthMapData.SphericalRange[x] >= minTemplateDistance).ToList();
					// The cell is skipped when no point falls inside the template window.
					if (pointIndices.Count == 0)
					{
						continue;
					}
				}
				else if (pointIndices.Count > 1)
				{
					// The template has this cell, so its median range gates the points. A single
					// point is kept without this check.
					UpdateDistances(l, m, templateIndexDepthMap, templateDepthMapData, ref distances);
					double medianDistance = distances[l, m];
					double minTemplateDistance = medianDistance - 0.05;
					double maxTemplateDistance = medianDistance + 0.05;
					pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= maxTemplateDistance && depthMapData.SphericalRange[x] >= minTemplateDistance).ToList();
					if (pointIndices.Count == 0)
					{
						continue;
					}
				}
				UpdateResultsWithMedianPoint(l, m, depthMapData, reader, pointIndices.ToArray(), readerIndicesToUse);
				if (num)
				{
					populatedCells.Add((l, m));
				}
			}
		}
	}

	private bool UpdateDistances(int heightIndex, int widthIndex, List<int>[,] indexDepthMap, GarviTor.Spatial.PointCloudData depthMapData, ref double[,] distances)
	{
		double min;
		// A positive entry means this cell's template distance was already computed, so it is
		// reused. A cell whose median range is exactly 0 is recomputed on each visit.
		if (distances[heightIndex, widthIndex] > 0.0)
		{
			return true;
		}
		if (GetPointIndices(heightIndex, widthIndex, indexDepthMap, out var pointIndices))
		{
			int num = 0;
			if (pointIndices.Count > 1)
			{
				GetMinMax(pointIndices, depthMapData.SphericalRange, out min, out var max);
				if (max - min > EdgeDetectionRangeThreshold)
				{
					// Near an edge, only points within 0.05 of the nearest are kept. For ranges
					// 2.00, 2.03 and 5.10, the median is taken from 2.00 and 2.03 only.
					pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= min + 0.05).ToList();
				}
				pointIndices.Sort(new DoubleArrayAscendingComparer(depthMapData.SphericalRange));
				// Median index picks the lower middle for even counts: 4 points give 2 - 1 = 1,
				// while 5 points give 2.
				num = (int)((double)pointIndices.Count / 2.0);
				if ((double)pointIndices.Count % 2.0 == 0.0)
				{
					num--;
				}
			}
			distances[heightIndex, widthIndex] = depthMapData.SphericalRange[pointIndices[num]];
			return true;
		}
		return false;
	}

	private void GetMinMax(List<int> indicesToUse, double[] data, out double min, out double max)
	{
		min = double.MaxValue;
		max = double.MinValue;
		foreach (int item in indicesToUse)
		{
			if (data[item] < min)
			{
				min = data[item];
			}
			if (data[item] > max)
			{
				max = data[item];
			}
		}
	}

	private void UpdateResultsWithMedianPoint(int heightIndex, int widthIndex, PointCloudData sphericalData, PointCloudData reader, int[] indexMapIndicesToUse, int[] readerIndicesToUse)
	{
		int num = indexMapIndicesToUse.Length;
		int num2;
		if (num == 1)
		{
			num2 = indexMapIndicesToUse[0];
		}
		else
		{
			// The indices are sorted by range in place, so the caller's array is reordered.
			Array.Sort(indexMapIndicesToUse, new DoubleArrayAscendingComparer(sphericalData.SphericalRange));
			int num3 = (int)((double)num / 2.0);
			if ((double)num % 2.0 == 0.0)
			{
				num3--;
			}
			num2 = indexMapIndicesToUse[num3];
		}
		// The range is stored rounded to 3 decimals, and the angles are read as degrees. Intensity
		// and GPS time come from the original reader through readerIndicesToUse.
		m_FlashedResults.PersistedUpdate(heightIndex, widthIndex, Math.Round(sphericalData.SphericalRange[num2], 3), Angle.FromDegrees(sphericalData.SphericalElevation[num2]), Angle.FromDegrees(sphericalData.SphericalAzimuth[num2]), reader.Intensity[readerIndicesToUse[num2]], reader.GpsTime[readerIndicesToUse[num2]]);
	}

	private bool GetPointIndices(int baseBinHeightIndex, int baseBinWidthIndex, List<int>[,] indexMap, out List<int> pointIndices)
	{
		pointIndices = indexMap[baseBinHeightIndex, baseBinWidthIndex];
		// A null entry marks a cell with no points.
		return pointIndices != null;
	}
}
