/*
 * Picks one representative point per cell of a panoramic grid and writes its values into the
 * flashed output. Each cell holds a list of point indices, or null if it has none. Several points
 * in one cell are narrowed to a single surface by their spherical range, and the lower-median
 * point by range is then written out. Resample does the narrowing from the cell's own points.
 * ResampleUsingTemplateData narrows each cell to within a band around a range taken from a second
 * template grid, using the nearest template cells when its own template cell is empty.
 */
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

	/// <summary>
	/// Half-width of the range band that points are kept in, either above the nearest point or
	/// around a reference range.
	/// </summary>
	private const double s_DepthSortRange = 0.05;

	/// <summary>
	/// If a cell's ranges spread more than this, its points are treated as spanning an edge and
	/// only the nearest surface is kept.
	/// </summary>
	public double EdgeDetectionRangeThreshold { get; set; } = DefaultEdgeDetectionRangeThreshold;

	/// <summary>
	/// Number of square rings that are searched outward for template neighbours.
	/// </summary>
	public int MaxWindowSize { get; set; } = DefaultMaxWindowSize;

	private GarviTor.Spatial.Rasters.PanoramicRasterProperties m_RasterProperties = null;

	private FlashedData m_FlashedResults = null;

	public EquirectangularResampling(GarviTor.Spatial.Rasters.PanoramicRasterProperties rasterProperties, FlashedData flashedResults)
	{
		m_RasterProperties = rasterProperties;
		m_FlashedResults = flashedResults;
	}

	/// <summary>
	/// If populatedCells is non-null on entry, it is replaced by a new list holding every cell that
	/// gets written.
	/// </summary>
	public void Resample(PointCloudData reader, int[] readerIndicesToUse, List<int>[,] indexDepthMap, PointCloudData depthMapData, ref List<(int height, int width)> populatedCells)
	{
		bool trackPopulatedCells = populatedCells != null;
		if (trackPopulatedCells)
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
					// Example: ranges 2.00, 2.03 and 5.10 spread 3.10, so only the points at or
					// below 2.05 are kept (2.00 and 2.03).
					if (max - min > EdgeDetectionRangeThreshold)
					{
						pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= min + s_DepthSortRange).ToList();
					}
				}
				// ToArray passes a copy, so sorting it leaves the list in indexDepthMap unchanged.
				UpdateResultsWithMedianPoint(i, j, depthMapData, reader, pointIndices.ToArray(), readerIndicesToUse);
				if (trackPopulatedCells)
				{
					populatedCells.Add((i, j));
				}
			}
		}
	}

	public void ResampleUsingTemplateData(PointCloudData reader, int[] readerIndicesToUse, List<int>[,] indexDepthMap, PointCloudData depthMapData, List<int>[,] templateIndexDepthMap, PointCloudData templateDepthMapData, ref List<(int height, int width)> populatedCells)
	{
		// Ring i holds the 8i offsets on the square at Chebyshev distance i, so ring 1 is the 8
		// cells around the centre.
		List<List<(int heightOffset, int widthOffset)>> rings = new List<List<(int, int)>>();
		for (int i = 1; i <= MaxWindowSize; i++)
		{
			List<(int, int)> ring = new List<(int, int)>();
			for (int j = -i; j <= i; j++)
			{
				ring.Add((j, -i));
				ring.Add((j, i));
			}
			for (int k = -i + 1; k <= i - 1; k++)
			{
				ring.Add((-i, k));
				ring.Add((i, k));
			}
			rings.Add(ring);
		}
		bool trackPopulatedCells = populatedCells != null;
		// Cache of each template cell's median range. Zero means not yet computed.
		double[,] distances = new double[m_RasterProperties.Height, m_RasterProperties.Width];
		if (trackPopulatedCells)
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
				// The template has no points here, so a reference range is built from the nearest
				// ring that has any template cells.
				if (templateIndexDepthMap[l, m] == null)
				{
					double minNeighbourDistance = double.MaxValue;
					double maxNeighbourDistance = double.MinValue;
					int neighbourCount = 0;
					double neighbourDistanceSum = 0.0;
					for (int n = 0; n < MaxWindowSize; n++)
					{
						foreach (var offset in rings[n])
						{
							// Offsets wrap around both axes, so cells at one border see the cells
							// at the opposite border as neighbours.
							int neighbourHeightIndex = ModularArithmetic.ModularReduction(l + offset.heightOffset, m_RasterProperties.Height);
							int neighbourWidthIndex = ModularArithmetic.ModularReduction(m + offset.widthOffset, m_RasterProperties.Width);
							if (UpdateDistances(neighbourHeightIndex, neighbourWidthIndex, templateIndexDepthMap, templateDepthMapData, ref distances))
							{
								double neighbourDistance = distances[neighbourHeightIndex, neighbourWidthIndex];
								if (maxNeighbourDistance < neighbourDistance)
								{
									maxNeighbourDistance = neighbourDistance;
								}
								if (minNeighbourDistance > neighbourDistance)
								{
									minNeighbourDistance = neighbourDistance;
								}
								neighbourDistanceSum += neighbourDistance;
								neighbourCount++;
							}
						}
						// The search stops at the first ring with any neighbour, so nearer cells
						// are not mixed with farther ones.
						if (neighbourCount != 0)
						{
							break;
						}
					}
					if (neighbourCount == 0)
					{
						continue;
					}
					double neighbourDistanceSpread = maxNeighbourDistance - minNeighbourDistance;
					double referenceDistance = 0.0;
					// A single neighbour, equal neighbours or neighbours across an edge use the
					// nearest range. Otherwise the mean is used, e.g. 3.00 and 3.02 give 3.01.
					if (neighbourDistanceSpread == 0.0 || neighbourDistanceSpread > EdgeDetectionRangeThreshold)
					{
						referenceDistance = minNeighbourDistance;
					}
					else
					{
						referenceDistance = neighbourDistanceSum / neighbourCount;
					}
					double minTemplateDistance = referenceDistance - s_DepthSortRange;
					double maxTemplateDistance = referenceDistance + s_DepthSortRange;
					pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= maxTemplateDistance && depthMapData.SphericalRange[x] >= minTemplateDistance).ToList();
					// The cell is skipped when no point falls in the band around the reference.
					if (pointIndices.Count == 0)
					{
						continue;
					}
				}
				else if (pointIndices.Count > 1)
				{
					// A single point in a cell with template data is written without filtering.
					// Several points are limited to within the band around the template cell's
					// median.
					UpdateDistances(l, m, templateIndexDepthMap, templateDepthMapData, ref distances);
					double medianDistance = distances[l, m];
					double minTemplateDistance = medianDistance - s_DepthSortRange;
					double maxTemplateDistance = medianDistance + s_DepthSortRange;
					pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= maxTemplateDistance && depthMapData.SphericalRange[x] >= minTemplateDistance).ToList();
					if (pointIndices.Count == 0)
					{
						continue;
					}
				}
				UpdateResultsWithMedianPoint(l, m, depthMapData, reader, pointIndices.ToArray(), readerIndicesToUse);
				if (trackPopulatedCells)
				{
					populatedCells.Add((l, m));
				}
			}
		}
	}

	/// <summary>
	/// Returns false only when the template cell has no points. Otherwise it caches that cell's
	/// median range, narrowed to the nearest surface in the same way as Resample.
	/// </summary>
	private bool UpdateDistances(int heightIndex, int widthIndex, List<int>[,] indexDepthMap, GarviTor.Spatial.PointCloudData depthMapData, ref double[,] distances)
	{
		double min;
		// A stored median of exactly 0 is not detected as cached and is computed again on each
		// call.
		if (distances[heightIndex, widthIndex] > 0.0)
		{
			return true;
		}
		if (GetPointIndices(heightIndex, widthIndex, indexDepthMap, out var pointIndices))
		{
			int medianIndex = 0;
			if (pointIndices.Count > 1)
			{
				GetMinMax(pointIndices, depthMapData.SphericalRange, out min, out var max);
				if (max - min > EdgeDetectionRangeThreshold)
				{
					pointIndices = pointIndices.Where((int x) => depthMapData.SphericalRange[x] <= min + s_DepthSortRange).ToList();
				}
				// When no filter was applied, this sorts the list stored in the template map in
				// place.
				pointIndices.Sort(new DoubleArrayAscendingComparer(depthMapData.SphericalRange));
				// Lower median: 5 points give index 2, and 4 points give 2 then 1.
				medianIndex = (int)(pointIndices.Count / 2.0);
				if (pointIndices.Count % 2.0 == 0.0)
				{
					medianIndex--;
				}
			}
			distances[heightIndex, widthIndex] = depthMapData.SphericalRange[pointIndices[medianIndex]];
			return true;
		}
		return false;
	}

	/// <summary>
	/// An empty list leaves min at MaxValue and max at MinValue.
	/// </summary>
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
		int pointCount = indexMapIndicesToUse.Length;
		int medianPointIndex;
		if (pointCount == 1)
		{
			medianPointIndex = indexMapIndicesToUse[0];
		}
		else
		{
			Array.Sort(indexMapIndicesToUse, new DoubleArrayAscendingComparer(sphericalData.SphericalRange));
			// Same lower-median rule as UpdateDistances.
			int medianPosition = (int)(pointCount / 2.0);
			if (pointCount % 2.0 == 0.0)
			{
				medianPosition--;
			}
			medianPointIndex = indexMapIndicesToUse[medianPosition];
		}
		// The range is rounded to three decimals, and elevation and azimuth are read as degrees.
		// Intensity and GPS time come from the reader through readerIndicesToUse, which maps
		// depth-map indices to reader indices.
		m_FlashedResults.PersistedUpdate(heightIndex, widthIndex, Math.Round(sphericalData.SphericalRange[medianPointIndex], 3), Angle.FromDegrees(sphericalData.SphericalElevation[medianPointIndex]), Angle.FromDegrees(sphericalData.SphericalAzimuth[medianPointIndex]), reader.Intensity[readerIndicesToUse[medianPointIndex]], reader.GpsTime[readerIndicesToUse[medianPointIndex]]);
	}

	private bool GetPointIndices(int baseBinHeightIndex, int baseBinWidthIndex, List<int>[,] indexMap, out List<int> pointIndices)
	{
		// The list returned is the one stored in the map, not a copy.
		pointIndices = indexMap[baseBinHeightIndex, baseBinWidthIndex];
		return pointIndices != null;
	}
}
