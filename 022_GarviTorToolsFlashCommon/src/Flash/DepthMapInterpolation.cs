/*
 * Fills unpopulated cells of a panoramic depth raster from populated neighbours in one of two
 * ways: it fits a plane through nearby reconstructed points and intersects it with the cell's
 * viewing ray, or it averages the depths of the eight adjacent cells. Interpolate builds square
 * rings of neighbour offsets once, filters candidate cells in parallel and passes each to
 * TryPlanarInterpolation or TryPointAveraging. Those gather neighbour values into an IWindowData
 * accumulator through UpdateInterpolationWindowProperties. UpdateInterpolatedValue turns a
 * successful accumulator into depth, angles, intensity and GPS time and writes it as an
 * unpersisted update, and PersistAnyUnPersistedUpdates commits these once after the parallel loop.
 */
using GarviTor.Maths.Geometry;
using GarviTor.Maths.NumberTheory;
using GarviTor.Maths.Statistics;
using GarviTor.General;
using GarviTor.General.Extensions;
using GarviTor.General.Logging;
using GarviTor.Spatial.Planes;
using GarviTor.Spatial.Rasters;
using MathNet.Numerics.LinearAlgebra;
using System.Collections.Concurrent;

namespace GarviTor.Tools.Flash.Common.Flash;

public class DepthMapInterpolation
{
    /// <summary>
    /// These are the defaults for the tunable properties below: the distance threshold passed to
    /// the plane fit, the largest accepted plane RMS, the largest depth spread a window may have
    /// before it is treated as an edge, and the outermost ring radius.
    /// </summary>
    public const double DefaultPlanarPointDistanceThreshold = 0.3;
    public const double DefaultPlanarRMSTolerance = 0.01;
    public const double DefaultEdgeDetectionRangeThreshold = 0.05;
    public const int DefaultMaxWindowSize = 3;

    /// <summary>
    /// A plane whose normal has a dot product with the unit ray direction of at most this magnitude
    /// is treated as parallel to the ray and is not intersected.
    /// </summary>
    private const double s_RayNormalOrthogonalThreshold = 0.01;

    private readonly Logger m_Logger;
    private FlashedData m_FlashedData;
    private PanoramicRasterProperties m_RasterProperties;

    /// <summary>
    /// When false, cells are filled by point averaging over the first ring only, and
    /// IsWindowPopulated needs just one populated neighbour instead of four.
    /// </summary>
    public bool UsePlanarInterpolation { get; set; } = true;
    public double PlanarPointDistanceThreshold { get; set; } = DefaultPlanarPointDistanceThreshold;
    public double PlanarRMSTolerance { get; set; } = DefaultPlanarRMSTolerance;
    public double EdgeDetectionRangeThreshold { get; set; } = DefaultEdgeDetectionRangeThreshold;

    /// <summary>
    /// This is the largest ring radius searched. Ring w holds the 8w cells at Chebyshev distance w
    /// from the centre, so the default 3 covers a 7 by 7 window.
    /// </summary>
    public int MaxWindowSize { get; set; } = DefaultMaxWindowSize;

    /// <summary>
    /// Every viewing ray in InterpolatePointFromBestFitPlane starts here, and the distance from
    /// this point to the plane intersection becomes the interpolated depth.
    /// </summary>
    private readonly MathNet.Spatial.Euclidean.Point3D m_Origin = new(0, 0, 0);
    /// <summary>
    /// This is the central cell's own offset. FindValidPointCombinations keeps only triangles of
    /// neighbour offsets that strictly enclose it, so the fitted plane is sampled around the cell
    /// rather than off to one side.
    /// </summary>
    private readonly (int, int) m_Origin2D = (0, 0);

    public DepthMapInterpolation(Logger logger, FlashedData flashedData, PanoramicRasterProperties rasterProperties)
    {
        m_Logger = logger;
        m_FlashedData = flashedData;
        m_RasterProperties = rasterProperties;
    }

    /// <summary>
    /// Pass a non-null list to receive every cell filled during this call, in no fixed order
    /// because the work runs in parallel; pass null to skip that bookkeeping. Only cells that were
    /// unpopulated and had enough populated diagonal-quadrant neighbours are attempted, and a cell
    /// for which the chosen method fails stays unpopulated.
    /// </summary>
    public void Interpolate(ref List<(int heightIndex, int widthIndex)> interpolatedCells)
    {
        var populateDebug = interpolatedCells != null;
        var offsetsToEdgeCellsForAllWindowSizes = new List<List<(int heightOffset, int widthOffset)>>();

        // For window w, the first loop adds the left and right columns, 2(2w+1) cells, and the
        // second adds the top and bottom rows without their corners, 2(2w-1) cells, for 8w in all.
        // For w = 1 these are the eight neighbours of the centre, and ring w is stored at index
        // w-1 of the outer list.
        for (var currentWindow = 1; currentWindow <= MaxWindowSize; currentWindow++)
        {
            var edgeCellOffsetsForSpecificWindow = new List<(int heightOffset, int widthOffset)>();

            for (var i = -currentWindow; i <= currentWindow; i++)
            {
                edgeCellOffsetsForSpecificWindow.Add((i, -currentWindow));
                edgeCellOffsetsForSpecificWindow.Add((i, currentWindow));
            }

            for (var j = -currentWindow + 1; j <= currentWindow - 1; j++)
            {
                edgeCellOffsetsForSpecificWindow.Add((-currentWindow, j));
                edgeCellOffsetsForSpecificWindow.Add((currentWindow, j));
            }

            offsetsToEdgeCellsForAllWindowSizes.Add(edgeCellOffsetsForSpecificWindow);
        }

        int planarInterpolatedCellsCount = 0;
        int averagingInterpolatedCellsCount = 0;

        ConcurrentBag<(int heightIndex, int widthIndex)> tempInterpolatedCells = null;
        if (populateDebug)
            tempInterpolatedCells = new ConcurrentBag<(int heightIndex, int widthIndex)>();

            // Planar fitting needs more than three points, so cells with fewer than four populated
            // neighbours are dropped before any work is done.
            var minPopulationCount = UsePlanarInterpolation ? 4 : 1;
        // Each flat index x maps to row x / Width and column x - row * Width; with Width 10, x =
        // 23 is row 2, column 3.
        Enumerable.Range(0, (int)(m_RasterProperties.Height * m_RasterProperties.Width))
            .AsParallel()
            .Where(x =>
            {
                var heightIndex = x / (int)m_RasterProperties.Width;
                var widthIndex = x - heightIndex * (int)m_RasterProperties.Width;
                return !m_FlashedData.IsPopulated(heightIndex, widthIndex);
            })
            .Where(x =>
            {
                var heightIndex = x / (int)m_RasterProperties.Width;
                var widthIndex = x - heightIndex * (int)m_RasterProperties.Width;
                return IsWindowPopulated(m_RasterProperties, m_FlashedData, heightIndex, widthIndex, minPopulationCount);
            }).Select(x =>
            {
                var heightIndex = x / (int)m_RasterProperties.Width;
                var widthIndex = x - heightIndex * (int)m_RasterProperties.Width;
                return (heightIndex, widthIndex);
            }).ForAll(cell =>
            {
                if (UsePlanarInterpolation)
                {
                    // A failed planar fit does not fall back to averaging; the cell is simply left
                    // unpopulated.
                    if (TryPlanarInterpolation(m_RasterProperties, m_FlashedData, offsetsToEdgeCellsForAllWindowSizes, cell, out var windowData))
                    {
                        UpdateInterpolatedValue(m_FlashedData, cell, windowData);
                        Interlocked.Increment(ref planarInterpolatedCellsCount);

                        if (populateDebug)
                            tempInterpolatedCells.Add(cell);
                    }
                }
                else
                {
                    if (TryPointAveraging(m_RasterProperties, m_FlashedData, offsetsToEdgeCellsForAllWindowSizes, cell, out var windowData))
                    {
                        UpdateInterpolatedValue(m_FlashedData, cell, windowData);
                        Interlocked.Increment(ref averagingInterpolatedCellsCount);

                        if (populateDebug)
                            tempInterpolatedCells.Add(cell);
                    }
                }
            });

        // The caller's list is replaced, not appended to.
        if (populateDebug)
            interpolatedCells = tempInterpolatedCells.ToList();

        m_Logger.Trace($"- {planarInterpolatedCellsCount:n0} additional cells populated via planar interpolation");
        m_Logger.Trace($"- {averagingInterpolatedCellsCount:n0} additional cells populated via point averaging");

        // Commits every value written through UnpersistedUpdate during the loop.
        m_FlashedData.PersistAnyUnPersistedUpdates();
    }

    /// <summary>
    /// Counts populated cells within MaxWindowSize of the centre in both directions and stops as
    /// soon as minPopulationCount is reached.
    /// </summary>
    private bool IsWindowPopulated(PanoramicRasterProperties rasterProperties, FlashedData flashedData, int verticalIndex, int horizontalIndex, int minPopulationCount = 1)
    {
        var populatedCellCount = 0;

        for (var verticalOffset = -MaxWindowSize; verticalOffset <= MaxWindowSize; verticalOffset++)
        for (var horizontalOffset = -MaxWindowSize; horizontalOffset <= MaxWindowSize; horizontalOffset++)
        {
            // Cells that share the centre's row or column are skipped, so only the four diagonal
            // quadrants count, which is 36 cells for the default window of 3.
            if ((horizontalOffset == 0 || verticalOffset == 0)) 
                continue;

            var actualVerticalIndex = ModularArithmetic.ModularReduction(verticalIndex + verticalOffset, rasterProperties.Height);
            var actualHorizontalIndex = ModularArithmetic.ModularReduction(horizontalIndex + horizontalOffset, rasterProperties.Width);
            if (!flashedData.IsPopulated(actualVerticalIndex, actualHorizontalIndex)) 
                continue;

            populatedCellCount++;
            if (populatedCellCount >= minPopulationCount)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Grows the window ring by ring, accumulating every populated neighbour into one
    /// WindowDataPlane, and returns true at the first ring whose points give an acceptable plane
    /// crossing the cell's ray. It returns false once the accumulated depth spread exceeds
    /// EdgeDetectionRangeThreshold, because later rings only add to the same accumulated range.
    /// </summary>
    private bool TryPlanarInterpolation(PanoramicRasterProperties rasterProperties, FlashedData flashedData, List<List<(int heightOffset, int widthOffset)>> offsetsToEdgeCellsForAllWindowSizes, (int heightIndex, int widthIndex) cell, out WindowDataPlane windowData)
    {
        // The coordinate arrays grow in step with the offsets already reconstructed, so points
        // from earlier rings are never reconstructed twice.
        var xValues = Array.Empty<double>();
        var yValues = Array.Empty<double>();
        var zValues = Array.Empty<double>();

        windowData = new WindowDataPlane();
        var countOfPreviouslyCalculatedPoints = 0;

        for (var currentWindowSizeIndex = 0; currentWindowSizeIndex < MaxWindowSize; currentWindowSizeIndex++)
        {
            // No fit is attempted with fewer than four accumulated points; the next ring adds to
            // the same totals.
            if (!UpdateInterpolationWindowProperties(rasterProperties, flashedData, offsetsToEdgeCellsForAllWindowSizes[currentWindowSizeIndex], cell, windowData) ||
                windowData.Count <= 3)
                continue;

            // A depth spread above the threshold marks an edge near the cell, and fitting stops
            // rather than bridge it with a plane.
            if (windowData.DistanceRange.Maximum - windowData.DistanceRange.Minimum > EdgeDetectionRangeThreshold)
                break;

            // Only triangles that use at least one point added since the last fit are tried,
            // because combinations of older points were already tried and failed.
            if (!FindValidPointCombinations(windowData.PopulatedCellOffsets, windowData.Count - countOfPreviouslyCalculatedPoints, out var triangleCombinations))
                continue;

            AppendNewReconstructedPoints(rasterProperties, flashedData, windowData.PopulatedCellOffsets, cell, ref xValues, ref yValues, ref zValues);

            if (InterpolatePointFromBestFitPlane(rasterProperties, cell, triangleCombinations, xValues, yValues, zValues, windowData))
                return true;

            // This is recorded only after a failed fit, so it matches the length of the coordinate
            // arrays, and the next ring's new-point count covers every offset not yet
            // reconstructed.
            countOfPreviouslyCalculatedPoints = windowData.Count;
        }

        return false;
    }

    /// <summary>
    /// Feeds each populated cell of one ring into windowData and returns whether any was found.
    /// Offsets are appended in ring order, and that order fixes the point indices used by the
    /// triangle combinations.
    /// </summary>
    private bool UpdateInterpolationWindowProperties(PanoramicRasterProperties rasterProperties, FlashedData flashedData, List<(int heightOffset, int widthOffset)> cellOffsets, (int heightIndex, int widthIndex) centralCell, IWindowData windowData)
    {
        var atLeastOnePopulatedCell = false;
        foreach (var cellOffset in cellOffsets)
        {
            var testCellHeightIndex = ModularArithmetic.ModularReduction(centralCell.heightIndex + cellOffset.heightOffset, rasterProperties.Height);
            var testCellWidthIndex  = ModularArithmetic.ModularReduction(centralCell.widthIndex + cellOffset.widthOffset, rasterProperties.Width);
            if (!flashedData.IsPopulated(testCellHeightIndex, testCellWidthIndex))
                continue;


            atLeastOnePopulatedCell = true;
            windowData.Update(flashedData, testCellHeightIndex, testCellWidthIndex, cellOffset);
        }

        return atLeastOnePopulatedCell;
    }

    /// <summary>
    /// Reconstructs 3D points only for offsets not yet in the arrays. The arrays are resized to the
    /// offset count and filled from their previous length onward, so array index i matches
    /// PopulatedCellOffsets[i]; with 5 earlier points and 12 offsets, indices 5 to 11 are filled.
    /// </summary>
    private void AppendNewReconstructedPoints(PanoramicRasterProperties rasterProperties, FlashedData flashedData, List<(int heightOffset, int widthOffset)> populatedOffsetToEdgeCells, (int heightIndex, int widthIndex) centralCell, ref double[] xValues, ref double[] yValues, ref double[] zValues)
    {
        var originalAllocation = 0;
        if (xValues == null)
        {
            xValues = new double[populatedOffsetToEdgeCells.Count];
            yValues = new double[populatedOffsetToEdgeCells.Count];
            zValues = new double[populatedOffsetToEdgeCells.Count];
        }
        else
        {
            originalAllocation = xValues.Length;
                
            Array.Resize(ref xValues, populatedOffsetToEdgeCells.Count);
            Array.Resize(ref yValues, populatedOffsetToEdgeCells.Count);
            Array.Resize(ref zValues, populatedOffsetToEdgeCells.Count);
        }

        for (var i = originalAllocation; i < populatedOffsetToEdgeCells.Count; i++)
        {
            var heightIndex = ModularArithmetic.ModularReduction(centralCell.heightIndex + populatedOffsetToEdgeCells[i].heightOffset, rasterProperties.Height);
            var widthIndex  = ModularArithmetic.ModularReduction(centralCell.widthIndex + populatedOffsetToEdgeCells[i].widthOffset, rasterProperties.Width);

            flashedData.ReconstructPoint(heightIndex, widthIndex, out var x, out var y, out var z);

            xValues[i] = x;
            yValues[i] = y;
            zValues[i] = z;
        }
    }

    /// <summary>
    /// Fits a plane through the candidate triangles and accepts it only when its RMS is within
    /// PlanarRMSTolerance and it is not parallel to the cell's ray. The depth is the length from
    /// the origin to where that ray meets the plane.
    /// </summary>
    private bool InterpolatePointFromBestFitPlane(PanoramicRasterProperties rasterProperties, (int heightIndex, int widthIndex) cell, List<(int first, int second, int third)> pointIndexCombinationsToTry, double[] xValues, double[] yValues, double[] zValues, WindowDataPlane windowData)
    {
        if (RMSPlane.SpecificFastFitPlane(pointIndexCombinationsToTry, xValues, yValues, zValues, PlanarPointDistanceThreshold, out var rmsPlane))
        {
            if (rmsPlane.RMS <= PlanarRMSTolerance)
            {
                // Only the direction of this reconstructed point is used, since it is normalised
                // before the ray is built.
                rasterProperties.ReconstructPoint(1, cell.heightIndex, cell.widthIndex, out var xRay, out var yRay, out var zRay);

                var ray3D = new MathNet.Spatial.Euclidean.Ray3D(m_Origin, new MathNet.Spatial.Euclidean.Vector3D(xRay, yRay, zRay).Normalize());
                var planeNormal = rmsPlane.CalculatedPlane.Normal;
                if ((Math.Abs(planeNormal.DotProduct(ray3D.Direction)) > s_RayNormalOrthogonalThreshold))
                {
                    var distanceToInterpolatedPoint = rmsPlane.CalculatedPlane.IntersectionWith(ray3D).ToVector3D().Length;
                    MathNet.Spatial.Units.Angle altitude = default, azimuth = default;
                    // Azimuth and altitude come from the cell's central angles, not from the
                    // intersection point.
                    rasterProperties.RetrieveCentralAngles(cell.heightIndex, cell.widthIndex, ref altitude, ref azimuth);

                    windowData.SetSphericalData(distanceToInterpolatedPoint, azimuth, altitude);
                    return true;
                }
            }
                
        }

        return false;
    }

    /// <summary>
    /// Uses only the first ring, the eight adjacent cells, and succeeds when at least one is
    /// populated and their depths span no more than EdgeDetectionRangeThreshold. Depth is then the
    /// plain mean: neighbours at 10.00, 10.02 and 10.04 span 0.04, which passes the default 0.05,
    /// and give 10.02.
    /// </summary>
    private bool TryPointAveraging(PanoramicRasterProperties rasterProperties, FlashedData flashedData, List<List<(int heightOffset, int widthOffset)>> offsetsToEdgeCellsForAllWindowSizes, (int heightIndex, int widthIndex) cell, out WindowDataAverage windowData)
    {
        windowData = new WindowDataAverage();
        if (UpdateInterpolationWindowProperties(rasterProperties, flashedData, offsetsToEdgeCellsForAllWindowSizes[0], cell, windowData))
        {
            if (windowData.Count > 0 && windowData.DistanceRange.Maximum - windowData.DistanceRange.Minimum <= EdgeDetectionRangeThreshold)
            {
                MathNet.Spatial.Units.Angle altitude = default, azimuth = default;
                rasterProperties.RetrieveCentralAngles(cell.heightIndex, cell.widthIndex, ref altitude, ref azimuth);
                windowData.SetAngularData(azimuth, altitude);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Depth is rounded to three decimals before storage, so 10.01849 is written as 10.018.
    /// </summary>
    private static void UpdateInterpolatedValue(FlashedData flashedData, (int heightIndex, int widthIndex) cell, IWindowData windowData)
    {
        windowData.GetInterpolatedData(out var distance, out var azimuth, out var altitude, out var intensity, out var gpsTime);
        flashedData.UnpersistedUpdate(cell.heightIndex, cell.widthIndex,
            depth: Math.Round(distance, 3), altitude, azimuth, intensity, gpsTime);
    }

    /// <summary>
    /// Collects index triples (k, j, i) with k &gt; j &gt; i whose offsets form a triangle that
    /// strictly contains the centre offset, with k taken only from the newest offsets.
    /// </summary>
    private bool FindValidPointCombinations(List<(int heightOffset, int widthOffset)> offsetCells, int countOfNewOffsetCellsAdded, out List<(int first, int second, int third)> pointIndexCombinationsToTry)
    {
        pointIndexCombinationsToTry = new List<(int first, int second, int third)>(countOfNewOffsetCellsAdded);
        //We can assume that there are no valid combinations of offsetCells that do not contain any of the new points so we
        //only need to examine the last countOfNewPointsAdded offsets. 
        var maxIndex   = Math.Max(1, offsetCells.Count - countOfNewOffsetCellsAdded - 1); //stops parts of the for loops covering values less than 0
        var upperIndex = offsetCells.Count - 1;
        // Example: with 12 offsets of which 8 are new, maxIndex is 3 and k runs from 11 down to 4.
        // On a first fit with 8 offsets, all of them new, maxIndex clamps to 1 and k runs from 7
        // down to 2, leaving room for j and i below.
        for (var k = upperIndex; k > maxIndex; k--)
        {
            for (var j = k - 1; j > 0; j--)
            {
                for (var i = j - 1; i > -1; i--)
                {
                    if (Triangle.PointLiesStrictlyWithinTriangle(offsetCells[k], offsetCells[j], offsetCells[i], m_Origin2D))
                        pointIndexCombinationsToTry.Add((k, j, i));
                }
            }
        }

        if (pointIndexCombinationsToTry.Count < 0)
            pointIndexCombinationsToTry = null;
            
        return pointIndexCombinationsToTry != null;
    }

    /// <summary>
    /// This is the accumulator for the planar path. Intensity and GPS time are averaged over every
    /// populated cell in all rings searched, while distance and angles are set directly from the
    /// fitted plane by SetSphericalData.
    /// </summary>
    private class WindowDataPlane : IWindowData
    {
        /// <summary>
        /// The intensity sum is held as a long and is narrowed to a ushort only after averaging.
        /// </summary>
        private long m_CumulativeIntensity;
        private double m_CumulativeGPSTime;
        private double m_Distance;
        private MathNet.Spatial.Units.Angle m_Azimuth;
        private MathNet.Spatial.Units.Angle m_Altitude;
            
        public int Count { get; private set; }
        public OneDRange DistanceRange { get; private set; } = new();
        /// <summary>
        /// These offsets are kept in the order cells were added, and FindValidPointCombinations and
        /// AppendNewReconstructedPoints both index into this list.
        /// </summary>
        public List<(int heightOffset, int widthOffset)> PopulatedCellOffsets { get; private set; } = new();

        public void Update(FlashedData flashedData, int verticalIndex, int horizontalIndex, (int heightOffset, int widthOffset) cellOffset)
        {
            m_CumulativeIntensity += flashedData.GetIntensity(verticalIndex, horizontalIndex);
            m_CumulativeGPSTime   += flashedData.GetGpsTime(verticalIndex, horizontalIndex);
            PopulatedCellOffsets.Add(cellOffset);

            var depth = flashedData.GetDepth(verticalIndex, horizontalIndex);
            DistanceRange.UpdateExtents(depth);
            Count++;
        }

        public void SetSphericalData(double distance, MathNet.Spatial.Units.Angle azimuth, MathNet.Spatial.Units.Angle altitude)
        {
            m_Distance = distance;
            m_Azimuth  = azimuth;
            m_Altitude = altitude;
        }

        public void SetAngularData(MathNet.Spatial.Units.Angle azimuth, MathNet.Spatial.Units.Angle altitude)
        {
            m_Azimuth  = azimuth;
            m_Altitude = altitude;
        }

        public void GetInterpolatedData(out double distance, out MathNet.Spatial.Units.Angle azimuth, out MathNet.Spatial.Units.Angle altitude, out ushort intensity, out double gpsTime)
        {
            // Count is at least four here, because TryPlanarInterpolation never succeeds with
            // fewer. The cast truncates intensity, so a sum of 250 over 4 cells gives 62.
            var invCount = 1d / Count;
            distance  = m_Distance;
            azimuth   = m_Azimuth;
            altitude  = m_Altitude;
            intensity = (ushort)(m_CumulativeIntensity * invCount);
            gpsTime   = m_CumulativeGPSTime * invCount;
        }
    }

    /// <summary>
    /// This is the accumulator for the averaging path. It also sums depths, so distance, intensity
    /// and GPS time are all means over the populated neighbours.
    /// </summary>
    private class WindowDataAverage : IWindowData
    {
        public long m_CumulativeIntensity { get; private set; }
        public double m_CumulativeGPSTime { get; private set; }
        public double m_CumulativeDistance { get; private set; }
        private MathNet.Spatial.Units.Angle m_Azimuth;
        private MathNet.Spatial.Units.Angle m_Altitude;

        public int Count { get; private set; }
        public OneDRange DistanceRange { get; private set; } = new();

        public void Update(FlashedData flashedData, int verticalIndex, int horizontalIndex, (int heightOffset, int widthOffset) cellOffset)
        {
            m_CumulativeIntensity += flashedData.GetIntensity(verticalIndex, horizontalIndex);
            m_CumulativeGPSTime   += flashedData.GetGpsTime(verticalIndex, horizontalIndex);

            var depth = flashedData.GetDepth(verticalIndex, horizontalIndex);

            m_CumulativeDistance += depth;
            DistanceRange.UpdateExtents(depth);
            Count++;
        }

        public void SetAngularData(MathNet.Spatial.Units.Angle azimuth, MathNet.Spatial.Units.Angle altitude)
        {
            m_Azimuth = azimuth;
            m_Altitude = altitude;
        }

        public void GetInterpolatedData(out double distance, out MathNet.Spatial.Units.Angle azimuth, out MathNet.Spatial.Units.Angle altitude, out ushort intensity, out double gpsTime)
        {
            // This is only called after TryPointAveraging succeeded, which requires Count above
            // zero.
            var invCount = 1d / Count;
            distance  = m_CumulativeDistance * invCount;
            azimuth   = m_Azimuth;
            altitude  = m_Altitude;
            intensity = (ushort)(m_CumulativeIntensity * invCount);
            gpsTime   = m_CumulativeGPSTime * invCount;
        }
    }

    /// <summary>
    /// This shared surface lets UpdateInterpolationWindowProperties and UpdateInterpolatedValue
    /// work with either accumulator.
    /// </summary>
    private interface IWindowData
    {
        int Count { get; }
        OneDRange DistanceRange { get; }
        void Update(FlashedData flashedData, int verticalIndex, int horizontalIndex, (int heightOffset, int widthOffset) cellOffset);
        void GetInterpolatedData(out double distance, out MathNet.Spatial.Units.Angle azimuth, out MathNet.Spatial.Units.Angle altitude, out ushort intensity, out double gpsTime);
    }
}
