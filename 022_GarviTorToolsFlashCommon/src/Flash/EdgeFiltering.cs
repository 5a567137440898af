/*
 * Removes points that lie near grazing surfaces from a panoramic depth raster. For every populated
 * cell with at least two populated neighbours in its 3 by 3 window, a plane is fitted through the
 * window's reconstructed points. The cell is moved to a separate FlashedData when any of those
 * points has a line of sight nearly, but not exactly, at right angles to the plane normal.
 * EdgeFilter walks the raster row by row, clears moved cells in the input as it goes, and reports
 * which cells stayed and which were removed.
 */
using GarviTor.Maths.NumberTheory;
using GarviTor.Spatial.Planes;
using GarviTor.Spatial.Rasters;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;
using MathNet.Spatial.Units;

namespace GarviTor.Tools.Flash.Common.Flash;

public static class EdgeFiltering
{
    /// <summary>
    /// Delete and move to a new FlashedData object any steep edges - these produce wispy effects in the current flash point 
    /// cloud rendering.  If such a point is detected then it implies that a steep edge is passing close by,
    /// so the point is moved to the filtered data.
    /// </summary>
    /// <param name="populatedCells">Output a list of all the cell positions that have a valid reading in them</param>
    /// <param name="depopulatedCells">Output a list of all the cell positions that have been depopulated of valid readings</param>
    public static void EdgeFilter(PanoramicRasterProperties rasterProperties, ref FlashedData flashedData, out List<(int heightIndex, int widthIndex)> populatedCells, out FlashedData filteredData, out List<(int heightIndex, int widthIndex)> depopulatedCells)
    {
        // filteredData has the same dimensions as the input but holds only the removed values.
        populatedCells = new List<(int heightIndex, int widthIndex)>();
        filteredData = new FlashedData(rasterProperties.Height, rasterProperties.Width);
        depopulatedCells = new List<(int heightIndex, int widthIndex)>();
        for (var verticalIndex = 0; verticalIndex < rasterProperties.Height; verticalIndex++)
        {
            for (var horizontalIndex = 0; horizontalIndex < rasterProperties.Width; horizontalIndex++)
            {
                if (!flashedData.IsPopulated(verticalIndex, horizontalIndex))
                    continue;

                if (ShouldFilterPoint(rasterProperties, flashedData, verticalIndex, horizontalIndex))
                {
                    filteredData.PersistedUpdate(verticalIndex, horizontalIndex, 
                        flashedData.GetDepth(verticalIndex, horizontalIndex),
                        flashedData.GetAltitude(verticalIndex, horizontalIndex),
                        flashedData.GetAzimuth(verticalIndex, horizontalIndex), 
                        flashedData.GetIntensity(verticalIndex, horizontalIndex),
                        flashedData.GetGpsTime(verticalIndex, horizontalIndex));
                    // Because the cell is cleared at once, cells visited later in row-major order
                    // count it as unpopulated in their own windows, so the result depends on scan
                    // order.
                    flashedData.Clear(verticalIndex, horizontalIndex);
                    depopulatedCells.Add((verticalIndex, horizontalIndex));
                }
                else
                    populatedCells.Add((verticalIndex, horizontalIndex));
            }
        }
    }

    private static bool ShouldFilterPoint(PanoramicRasterProperties rasterProperties, FlashedData flashedData, int heightIndex, int widthIndex)
    {
        if (!flashedData.IsPopulated(heightIndex, widthIndex)) return false;
        // The window includes the cell itself, so three means the cell plus two neighbours, the
        // fewest points that define a plane.
        var pointsInWindow = GetCountOfPopulatedCellsInWindow(rasterProperties, flashedData, heightIndex, widthIndex);
        if (pointsInWindow < 3)
            return false;

        return IsSurfaceContainingPointTooOblique(rasterProperties, flashedData, heightIndex, widthIndex, pointsInWindow);
    }

    private static int GetCountOfPopulatedCellsInWindow(PanoramicRasterProperties rasterProperties, FlashedData flashedData, int heightIndexBase, int widthIndexBase)
    {
        var count = 0;
        for (var k = -1; k <= 1; k++)
        {
            var actualHeightIndex = ModularArithmetic.ModularReduction(heightIndexBase + k, rasterProperties.Height);
            for (var j = -1; j <= 1; j++)
            {
                var actualWidthIndex = ModularArithmetic.ModularReduction(widthIndexBase + j, rasterProperties.Width);
                if (flashedData.IsPopulated(actualHeightIndex, actualWidthIndex))
                    count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Each point's position vector is compared with the plane normal. An angle strictly between 88
    /// and 89.84 degrees, or strictly between 90.16 and 92, filters the cell; for example 89
    /// filters, while 89.9 and 45 do not.
    /// </summary>
    private static bool IsSurfaceContainingPointTooOblique(PanoramicRasterProperties rasterProperties, FlashedData flashedData, int heightIndexBase, int widthIndexBase, int pointsInWindow)
    {
        var points = ReconstructPoints(rasterProperties, flashedData, heightIndexBase, widthIndexBase, pointsInWindow);
        var planeNormal = PlaneUtilities.GetBestFitPlaneNormal(points);
        foreach (var point in points)
        {
            var vectorToPoint = new Vector3D(point[0, 0], point[1, 0], point[2, 0]);
            var angle = vectorToPoint.AngleTo(planeNormal).Degrees;
            var brazingTolerance = 2d;
            var minimumNonObliqueAngle = 0.16;
            if (90 - brazingTolerance < angle && angle < 90 - minimumNonObliqueAngle || 90 + minimumNonObliqueAngle < angle && angle < 90 + brazingTolerance)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds one 3 by 1 column matrix per populated cell of the 3 by 3 window, visiting cells in
    /// the same order as GetCountOfPopulatedCellsInWindow; pointsInWindow only sets the list's
    /// starting capacity.
    /// </summary>
    private static List<Matrix<double>> ReconstructPoints(PanoramicRasterProperties rasterProperties, FlashedData flashedData, int heightIndexBase, int widthIndexBase, int pointsInWindow)
    {
        var points = new List<Matrix<double>>(pointsInWindow);
        for (var k = -1; k <= 1; k++)
        {
            var actualHeightIndex = ModularArithmetic.ModularReduction(heightIndexBase + k, rasterProperties.Height);
            for (var j = -1; j <= 1; j++)
            {
                var actualWidthIndex = ModularArithmetic.ModularReduction(widthIndexBase + j, rasterProperties.Width);
                if (flashedData.IsPopulated(actualHeightIndex, actualWidthIndex))
                {
                    flashedData.ReconstructPoint(actualHeightIndex, actualWidthIndex, out var x, out var y, out var z);
                    var pointMatrix = Matrix<double>.Build.DenseOfColumnArrays(new[] { x, y, z });
                    points.Add(pointMatrix);
                }
            }
        }
        return points;
    }
}
