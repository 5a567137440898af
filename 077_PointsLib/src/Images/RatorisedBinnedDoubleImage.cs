/*
 * Turns a 3D point set into a 2D image by binning each point's Phi and Theta angles, in degrees,
 * into pixels of the given sizes. Each pixel holds the mean mapped intensity of its points. The
 * constructor stores the bin dictionary, its index bounds and the bin edges, and every lookup
 * converts between bin keys and array indices with the same offset-and-flip rule. Pixel queries
 * return the points behind a pixel, a representative point, a point from the nearest populated
 * pixel or a filtered centroid. FindPositionInImage works the other way, binning new points
 * against the stored edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PointsLib.Filtering;
using PointsLib.Images.ImageProcessing;
using PointsLib.Localisation;
using PointsLib.Maths;

using UtilitiesLib.Extensions;

namespace PointsLib.Images
{
    public class RatorisedBinnedDoubleImage<T> : DoubleImage
        where T : I3DCoordinate
    {
        /// <summary>
        /// Maps (horizontal bin, vertical bin) keys to the points in that bin. The constructor
        /// replaces it with Rastorise's result, and every lookup reads it afterwards.
        /// </summary>
        private IDictionary<(int, int), ICollection<T>> m_ImageConstructor = new Dictionary<(int rowIndex, int colunIndex), ICollection<T>>();

        /// <summary>
        /// Bounds of the bin keys. The minimums are the offsets that turn bin indices into
        /// zero-based array indices.
        /// </summary>
        private int m_MinHorizontalIndex;
        private int m_MaxHorizontalIndex;
        private int m_MinVerticalIndex;
        private int m_MaxVerticalIndex;

        private int m_NumberOfRows;
        private int m_NumberOfColumns;
        /// <summary>
        /// Edges produced by the binning. FindPositionInImage reuses them so that later points fall
        /// into the same grid.
        /// </summary>
        private IEnumerable<double> m_HorizontalBinEdges;
        private IEnumerable<double> m_VerticalBinEdges;

        public RatorisedBinnedDoubleImage(I3DPointSet<T> cloudToRastorise, Func<T, double> intensityMapping, double horizontalPixelSize, double verticalPixelSize)
        {
            if (cloudToRastorise == null) throw new ArgumentNullException(nameof(cloudToRastorise));
            if (cloudToRastorise.Count == 0) throw new ArgumentException(nameof(cloudToRastorise), locals.SET_EMPTY);
            if (intensityMapping == null) throw new ArgumentNullException(nameof(intensityMapping));
            if (horizontalPixelSize <= 0) throw new ArgumentException(nameof(horizontalPixelSize), locals.PIXEL_SIZE_MUST_BE_GREATER_THAN_0);
            if (verticalPixelSize <= 0) throw new ArgumentException(nameof(verticalPixelSize), locals.PIXEL_SIZE_MUST_BE_GREATER_THAN_0);

            m_HorizontalPixelSize = horizontalPixelSize;
            m_VerticalPixelSize = verticalPixelSize;

            // Pixel sizes must already be set at this point because Rastorise reads them.
            m_ImageConstructor = Rastorise(cloudToRastorise, out m_HorizontalBinEdges, out m_VerticalBinEdges);

            if (m_ImageConstructor == null) throw new ImageRastorisationException(ErrorStrings.POINTS_COULD_NOT_BE_RASTORISED);

            // LINQ Min and Max throw on an empty dictionary, so construction fails here if no
            // point gets a non-negative bin pair.
            m_MinHorizontalIndex = m_ImageConstructor.Keys.Min(tp => tp.Item1);
            m_MaxHorizontalIndex = m_ImageConstructor.Keys.Max(tp => tp.Item1);
            m_MinVerticalIndex = m_ImageConstructor.Keys.Min(tp => tp.Item2);
            m_MaxVerticalIndex = m_ImageConstructor.Keys.Max(tp => tp.Item2);

            // Rows span the horizontal (Phi) bins and columns span the vertical (Theta) bins. For
            // example, horizontal keys 2 to 5 give 4 rows.
            m_NumberOfRows = Math.Abs(m_MaxHorizontalIndex - m_MinHorizontalIndex) + 1;
            m_NumberOfColumns = Math.Abs(m_MaxVerticalIndex - m_MinVerticalIndex) + 1;

            m_ImageArray = new double[m_NumberOfRows, m_NumberOfColumns];

            // Each populated pixel gets the average of intensityMapping over its points, passed
            // through Round(0). Pixels with no points keep the array default of 0.
            m_ImageConstructor.Iterate(kvp => m_ImageArray[ImageConstructorToImageArrayHorizontalCoordinate(kvp.Key.Item1), ImageConstructorToImageArrayVerticalCoordinate(kvp.Key.Item2)] =
            kvp.Value.Average(pt => intensityMapping(pt)).Round(0));
        }

        public bool FindPointAssociatedToImageIndex(int rowIndex, int columnIndex, out I3DCoordinate point, ReturnPointCalculationMethod returnPointCalculationMethod)
        {
            if (FindAllPointsAssociatedToImageIndex(rowIndex, columnIndex, out ICollection<T> allPointsAtPixel))
            {
                // Mean averages every point in the pixel. StandardDeviationMean first drops
                // outliers with FilterByStandardDeviation(2.5). Any other value throws.
                switch (returnPointCalculationMethod)
                {
                    case ReturnPointCalculationMethod.First:
                        point = allPointsAtPixel.First();
                        break;

                    case ReturnPointCalculationMethod.Mean:
                        var pointSet = new PointSet3D<T>(allPointsAtPixel);
                        point = CoordinateFactory3D.createCartesian(pointSet.MeanX, pointSet.MeanY, pointSet.MeanZ);
                        break;

                    case ReturnPointCalculationMethod.StandardDeviationMean:
                        var ptWithoutOutliers = allPointsAtPixel.FilterByStandardDeviation(2.5);
                        point = CoordinateFactory.Create3DCartesian(ptWithoutOutliers.MeanX, ptWithoutOutliers.MeanY, ptWithoutOutliers.MeanZ);
                        break;

                    default:
                        throw new ArgumentException(nameof(returnPointCalculationMethod));
                }

                return true;
            }
            else
            {
                // On a miss the out value is default(T) and the method returns false.
                point = default(T);
                return false;
            }
        }

        public bool FindAllPointsAssociatedToImageIndex(int rowIndex, int columnIndex, out ICollection<T> points)
        {
            // Inverts the two conversion methods. With a minimum vertical key of 3 and 5 columns,
            // column 4 maps back to vertical key 5-1-4+3 = 3. Indices outside the grid simply miss
            // and return false.
            return m_ImageConstructor.TryGetValue((rowIndex + m_MinHorizontalIndex, m_NumberOfColumns - 1 - columnIndex + m_MinVerticalIndex), out points);
        }

        public bool FindNearestPoint(int rowIndex, int columnIndex, int pixelRadius, out I3DCoordinate point)
        {
            if (pixelRadius < 0) throw new ArgumentException(nameof(pixelRadius));

            // Scans square rings of growing radius around the pixel: radius 0 checks only the
            // pixel itself and radius 1 checks its eight neighbours. The first populated cell
            // wins, so within a ring, lower i and then lower j take priority.
            for (int a = 0; a <= pixelRadius; a++)
            {
                for (int i = a * -1; i <= a; i++)
                {
                    for (int j = a * -1; j <= a; j++)
                    {
                        // Keeps only the ring's perimeter, because smaller values of a already
                        // covered the interior.
                        if (Math.Abs(i) == a || Math.Abs(j) == a)
                        {
                            if (FindPointAssociatedToImageIndex(rowIndex + i, columnIndex + j, out point, ReturnPointCalculationMethod.StandardDeviationMean))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            point = default(T);
            return false;
        }

        public bool FindCentroid(I2DPointSet<I2DCoordinate> indices, out I3DCoordinate centroid)
        {
            if (indices == null) throw new ArgumentNullException(nameof(indices));

            List<T> points = new List<T>();

            // Each element is cast to PointXY, and its X and Y are truncated to a row and column.
            // An element of another type throws InvalidCastException.
            foreach (PointXY ptIndex in indices)
            {
                if (FindAllPointsAssociatedToImageIndex((int)ptIndex.X, (int)ptIndex.Y, out ICollection<T> pointsForPixel))
                {
                    points.AddRange(pointsForPixel);
                }
            }

            // Points from all listed pixels are pooled. Two or more are filtered by interquartile
            // range and then by standard deviation (2.5) before averaging. A single point is
            // returned as is. No points gives the origin and false.
            if (points.Count > 1)
            {
                I3DPointSet<T> ptsWithoutOutliers = ((IPointFilter<T>)new FilterByInterQuartileRange<T>()).Filter(points).AsI3DPointSet();

                ptsWithoutOutliers = ptsWithoutOutliers.FilterByStandardDeviation(2.5);
                centroid = CoordinateFactory.Create3DCartesian(ptsWithoutOutliers.MeanX, ptsWithoutOutliers.MeanY, ptsWithoutOutliers.MeanZ);
                return true;
            }
            else if (points.Count == 1)
            {
                centroid = points.First();
                return true;
            }
            else
            {
                centroid = CoordinateFactory3D.createAtOrigin();
                return false;
            }

        }

        public bool FindCentroid(DetectedTarget target, out I3DCoordinate centroid)
        {
            // Uses every detected pixel position of the target.
            return FindCentroid((I2DPointSet<I2DCoordinate>)target.AllDetectedPoints.AsI2DPointSet(), out centroid);
        }

        public I2DCoordinate FindPositionInImage(I3DCoordinate point)
        {
            // Returns null when the point yields no retained bin.
            return FindPositionInImage(PointSetFactory.CreatePointSet(point)).FirstOrDefault();
        }

        public I2DPointSet<I2DCoordinate> FindPositionInImage(I3DPointSet<I3DCoordinate> points)
        {
            // Bins against the stored edges, not the pixel sizes, so positions match the
            // constructor's pixels. Keys with a negative index are dropped, as in Rastorise. The
            // result has one position per populated bin, not one per input point.
            var imageIndices = points.BinPoints(x => x.Phi.InDegrees, y => y.Theta.InDegrees, m_HorizontalBinEdges, m_VerticalBinEdges).AsParallel().
                Where(x => x.Key.Item1 > -1 && x.Key.Item2 > -1).ToDictionary(x => x.Key, x => x.Value);

            if (imageIndices == null) throw new ImageRastorisationException(ErrorStrings.POINTS_COULD_NOT_BE_RASTORISED);

            return new PointSet2D<I2DCoordinate>(imageIndices.Select(kvp => new PointXY(ImageConstructorToImageArrayHorizontalCoordinate(kvp.Key.Item1), ImageConstructorToImageArrayVerticalCoordinate(kvp.Key.Item2))));
        }

        /// <summary>
        /// For example, with a minimum horizontal key of 2, key 5 becomes row 3.
        /// </summary>
        private int ImageConstructorToImageArrayHorizontalCoordinate(int x)
        {
            return x - m_MinHorizontalIndex;
        }

        private int ImageConstructorToImageArrayVerticalCoordinate(int y)
        {
            // The vertical axis is reversed, so the largest vertical key lands in column 0. With a
            // minimum of 3 and 5 columns, key 7 becomes column 0 and key 3 becomes column 4.
            return m_NumberOfColumns - 1 - (y - m_MinVerticalIndex);
        }

        private IDictionary<(int, int), ICollection<Z>> Rastorise<Z>(I3DPointSet<Z> cloudToRastorise, out IEnumerable<double> horizontalBinEdges, out IEnumerable<double> verticalBinEdges)
            where Z : I3DCoordinate
        {
            var xValues = cloudToRastorise;
            Func<Z, double> horizontalMappingFunction = x => x.Phi.InDegrees;
            Func<Z, double> verticalMappingFunction = y => y.Theta.InDegrees;
            // Phi drives the horizontal index and Theta the vertical index, both in degrees. The
            // bin edges come back through the out parameters.
            return xValues.BinPoints(horizontalMappingFunction, verticalMappingFunction, m_HorizontalPixelSize, VerticalPixelSize, out horizontalBinEdges, out verticalBinEdges).AsParallel()
                .Where(x => x.Key.Item1 > -1 && x.Key.Item2 > -1).ToDictionary(x => x.Key, x => x.Value);
        }

        private bool FindEstimatedBinValue(int index, IEnumerable<double> edges, out double value)
        {
            // Takes the edges at index and index+1 and returns their midpoint. For example, edges
            // 0, 0.5 and 1.0 with index 1 give 0.75. An index with no following edge gives NaN and
            // false.
            double[] valuePair = edges?.Skip(index).Take(2)?.ToArray();

            if (valuePair.Length == 2)
            {
                value = (valuePair[0] + valuePair[1]) / 2;
                return true;
            }
            else
            {
                value = double.NaN;
                return false;
            }
        }
    }
}
