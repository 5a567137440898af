/*
 * Extension methods that turn point sets into oriented surface normals, tunnel-region labels and
 * per-point colours, plus a range filter. GenerateNormals fits a plane to each point's
 * neighbourhood. Its dictionary output is the input ClassifyTunnelPoints expects, which labels
 * points by normal direction and then refines the labels using face positions from a histogram of
 * X and using height thresholds. The colouring methods write Red, Green, Blue and sometimes Alpha
 * onto each point in parallel, from either a ColourMap over 16-bit intensity or a precomputed
 * elevation gradient. No state is kept between calls.
 */
using MathNet.Numerics;
using MathsLib;
using PointsLib.DataStructures;
using PointsLib.Maths;
using PointsLib.Monitoring;
using PointsLib.Monitoring.Colour;
using PointsLib.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using Utilities;
using UtilitiesLib.Maths;

namespace PointsLib.Extensions
{
    public static class PointSetExtensions
    {
        /// <summary>
        /// Returns a normal for each point, keyed by the point itself. Points whose neighbour
        /// search returns fewer than three points are left out, so the dictionary can be smaller
        /// than the input. Duplicate point instances in the input would make ToDictionary throw.
        /// </summary>
        public static Dictionary<IMonitorable, Vector3d> GenerateNormals(this I3DPointSet<IMonitorable> points, double scale = 0.1)
        {
            // The tree is built once, then queried from many threads by the parallel select below.
            ISpatialTree<IMonitorable> tree = points.SpatiallyPartionAtScale(scale);
            var maxAngle = Math.PI / 2;
            var minangle = -Math.PI / 2;


            return points.AsParallel().Select(mon =>
            {
                Vector3d normal = null;
                // Up to 200 neighbours within 0.3 form the local patch. A plane needs at least
                // three points, hence the Count > 2 test.
                var cloud = tree.FindKNearestNeighboursToPointWithinD(mon, 200, 0.3).AsI3DPointSet();
                if (cloud.Count > 2)
                {
                    normal = PlaneFitting.FitNormalToPoints(cloud);

                    // toFor points from the point towards the origin. Atan2 of the cross-product
                    // length and the dot product gives the angle between toFor and the normal,
                    // from 0 to π. A normal more than a right angle away is flipped so that it
                    // faces the origin side. Example: a point at (10,0,0) with fitted normal
                    // (1,0,0) has toFor (-10,0,0) and angle π, so the normal becomes (-1,0,0).
                    var toFor = Vector3d.Zero - mon.AsVector3d();
                    var angle = Math.Atan2(toFor.Cross(normal).Magnitude, toFor.Dot(normal));

                    if (angle > maxAngle || angle < minangle)
                        normal *= -1;
                }
                else
                {
                    // Null marks a point without enough neighbours; the Where after the select
                    // removes it.
                    return null;
                }
                return new { Point = mon, Normal = normal };
            }).Where(kvp => kvp != null).ToDictionary(kvp => kvp.Point, kvp => kvp.Normal);
        }

        /// <summary>
        /// Takes the output of GenerateNormals and returns points labelled Floor, Face or Tunnel.
        /// performFaceCrop picks which refinement runs at the end; when it is false, only Face and
        /// Tunnel points come back. The input must not be empty, since the Max and Min calls below
        /// throw on an empty sequence.
        /// </summary>
        public static List<ClassifiedTunnelPoint> ClassifyTunnelPoints(this
                                        Dictionary<IMonitorable, Vector3d> points, bool performFaceCrop)
        {
            // The first pass uses the normal alone. Z of at least 0.7 gives Floor; otherwise |X|
            // of at least 0.6 gives Face; anything else is Tunnel. Example: normal (0.7, 0, 0.2)
            // is Face, but (0.7, 0, 0.8) is Floor because the Z test runs first. The query is
            // deferred, so each later Where, Max, Min, Average or ToList re-runs this projection
            // and builds new ClassifiedTunnelPoint objects.
            var pointsClassified = points.AsParallel().Select(point =>
                                                              {
                                                                  var tmp = new ClassifiedTunnelPoint();
                                                                  tmp.Point = point.Key;
                                                                  if (point.Value.Z >= 0.7)
                                                                      tmp.Classification = TunnelPointClassification.Floor;
                                                                  else if (point.Value.X >= 0.6 ||
                                                                        point.Value.X <= -0.6)
                                                                      tmp.Classification = TunnelPointClassification.Face;
                                                                  else
                                                                      tmp.Classification = TunnelPointClassification.Tunnel;
                                                                  return tmp;
                                                              });

            var faceXValues = pointsClassified.Where(x => x.Classification == TunnelPointClassification.Face).Select(x => x.Point.X);

            List<int> binnedFaceVals = new List<int>();
            if (faceXValues.Any())
            {
                // Counts of face X values in 100 bins from StatisticalBinning.Binning. With no
                // face points the list stays empty, the search loop below does nothing, and
                // faceLim stays empty.
                binnedFaceVals = (from bin in StatisticalBinning.Binning(faceXValues, 100)
                                  select bin.Count).ToList();
            }

            //optimise face cut-off point
            int faceStart = -1;
            // Bin width used to turn a bin index back into an X position, taken from the largest X
            // of all points. Example: a largest X of 50 gives 0.5, so bin 79 maps to X 39.5.
            double interval = pointsClassified.Max(x => x.Point.X) / 100;

            // The busy-bin threshold is the square root of the tallest bin, truncated; a tallest
            // bin of 400 gives 20.
            var sqrtMaxBinVal = binnedFaceVals.Any() ? (int)Math.Sqrt(binnedFaceVals.Max()) : 0;

            bool allowCheck = false;
            var faceLim = new List<double>();
            // Scans bins from the highest X downward, stopping before bin 0. A bin above the
            // threshold arms the check. A later bin below the threshold, while armed, marks a face
            // edge at bin i - 1. The edge is recorded only if the bin has dropped under 60% of the
            // bin above it, and recording disarms the check so a later busy run can add another
            // limit. Arming always happens at a higher index, so binnedFaceVals[i + 1] exists
            // whenever it is read. A bin equal to the threshold changes nothing.
            for (int i = binnedFaceVals.Count - 1; i > 0; i--)
            {
                if (binnedFaceVals[i] > sqrtMaxBinVal)
                {
                    allowCheck = true;
                }
                else if (allowCheck && binnedFaceVals[i] < sqrtMaxBinVal)
                {
                    faceStart = i - 1;

                    var limX = interval * faceStart;
                    if (binnedFaceVals[i] < 0.6 * binnedFaceVals[i + 1])
                    {
                        faceLim.Add(limX);
                        allowCheck = false;
                    }
                }
            }

            //2. Determine the avg. floor height.
            var floorPoints = pointsClassified.Where(x => x.Classification == TunnelPointClassification.Floor);

            // Holds the mean Z of first-pass Floor points, or 0 when there are none. Later steps
            // treat points at or below it as floor level.
            double maxFloorHeight = 0;

            if (floorPoints != null && floorPoints.Count() > 0)
            {
                maxFloorHeight = floorPoints.Average(x => x.Point.Z);
            }

            //3. Classify points below the average.
            double maxHeight = pointsClassified.Max(x => x.Point.Z);
            double minHeight = pointsClassified.Min(x => x.Point.Z);
            // minY takes the largest Y and maxY the smallest. avgY is their midpoint and rangeY a
            // quarter of the span, so limitY1 and limitY2 bound the middle half of the Y extent.
            // Example: Y from -4 to 4 gives avgY 0, rangeY 2, and limits 2 and -2.
            double minY = pointsClassified.Max(x => x.Point.Y);
            double maxY = pointsClassified.Min(x => x.Point.Y);
            double avgHeight = (maxHeight + minHeight) / 2;
            double avgY = (minY + maxY) / 2;
            double rangeY = (minY - avgY) / 2;
            double limitY1 = avgY + rangeY;
            double limitY2 = avgY - rangeY;

            //Under tunnel height
            var heightLimit = maxHeight - (avgHeight + maxHeight) / 4; ///<--This constant can be adjusted

            // Without the face crop, points are materialised once into temp so that relabelling
            // sticks. Each face limit is then applied in turn to the points not yet collected.
            if (!performFaceCrop)
            {
                var temp = pointsClassified.ToList();
                var cloudSections = new List<ClassifiedTunnelPoint>();

                // With no face edge detected, the smallest X serves as the only limit.
                if (!faceLim.Any())
                {
                    faceLim.Add(pointsClassified.Min(x => x.Point.X));
                }

                // Example: a limit of 39.5 gives limitX = 39.5 - √39.5 ≈ 33.2.
                for (int i = 0; i < faceLim.Count; i++)
                {
                    // The margin is the square root of the limit's size, so a negative limit
                    // also gets a margin below it rather than NaN.
                    var limitX = faceLim[i] - Math.Sqrt(Math.Abs(faceLim[i])); ///<--This constant can be adjusted
                    // Low points become Floor unless they lie past limitX and above floor level,
                    // in which case they become Face. Face points at or before limitX then fall
                    // back to Tunnel, and Tunnel points at or below floor level become Floor. The
                    // checks run in this order so that a point just demoted to Tunnel is still
                    // tested against the floor. Only Face and Tunnel points are kept.
                    cloudSections.AddRange(temp.AsParallel().Select(x =>
                    {
                        if (x.Point.Z < heightLimit)
                        {
                            x.Classification = TunnelPointClassification.Floor;
                            if (x.Point.X > limitX && x.Point.Z > maxFloorHeight)
                            {
                                x.Classification = TunnelPointClassification.Face;
                            }
                        }

                        if (x.Classification == TunnelPointClassification.Face && x.Point.X <= limitX)
                        {
                            x.Classification = TunnelPointClassification.Tunnel;
                        }
                        if (x.Classification == TunnelPointClassification.Tunnel && x.Point.Z <= maxFloorHeight)
                        {
                            x.Classification = TunnelPointClassification.Floor;
                        }
                        return x;
                    }).Where(x => x.Classification == TunnelPointClassification.Face || x
                                                                              .Classification == TunnelPointClassification.Tunnel));

                    // Collected points are removed from temp, so a later limit only relabels
                    // points that earlier passes left as Floor.
                    temp = temp.Except(cloudSections).ToList();
                }

                // This branch's result contains no Floor points.
                return cloudSections.ToList();
            }
            else
            {
                // faceLim was filled from the high bins down, so First is the limit at the largest
                // X. With no limit, double.MinValue keeps Face points from being demoted.
                double faceCutOff = (faceLim.Count > 0) ? faceLim.First() : double.MinValue;

                // With the face crop, points in the middle Y band and below heightLimit become
                // Floor. Face points at or before the cut-off become Tunnel, and then Tunnel
                // points at or below floor level become Floor; this order lets a just-demoted
                // point still reach Floor. This replaces the deferred query, and the ToList below
                // runs it once more, including the first pass.
                pointsClassified = pointsClassified.AsParallel().Select(x =>
                {
                    if (x.Point.IsPointInMiddle(limitY1, limitY2, heightLimit))
                    {
                        x.Classification = TunnelPointClassification.Floor;
                    }

                    if (x.Classification == TunnelPointClassification.Face && x.Point.X <= faceCutOff)
                    {
                        x.Classification = TunnelPointClassification.Tunnel;
                    }

                    if (x.Classification == TunnelPointClassification.Tunnel && x.Point.Z <= maxFloorHeight)
                    {
                        x.Classification = TunnelPointClassification.Floor;
                    }
                    return x;
                });
            }

            return pointsClassified.ToList();
        }

        /// <summary>
        /// True when Y lies strictly between the two limits, which may come in either order, and Z
        /// is below heightLimit. Example: limits 2 and -2 with heightLimit 5 accept y 1, z 3 but
        /// reject y 2, z 3.
        /// </summary>
        static bool IsPointInMiddle(this IMonitorable point,
                                             double yLimit1,
                                             double yLimit2,
                                             double heightLimit)
        {
            if (yLimit1 < yLimit2)
                return ((point.Y > yLimit1) && (point.Y < yLimit2) && (point.Z < heightLimit));
            else
                return ((point.Y < yLimit1) && (point.Y > yLimit2) && (point.Z < heightLimit));
        }

        /// <summary>
        /// Maps 16-bit intensity through a greyscale ColourMap spanning 0 to 255. PopulateColourMap
        /// finishes all its work before returning a completed task, so the await does not suspend
        /// and the colours are set when the call returns.
        /// </summary>
        public static async void ColourPointsByIntensity<T>(this I3DPointSet<T> pointSet) where T : IColourable3DPoint
        {
            await PopulateColourMap(new ColourMapGreyScale(0.0, 255.0), pointSet);
        }

        /// <summary>
        /// Same as above, but the caller chooses the map's bounds and end colours.
        /// </summary>
        public static async void ColourPointsByIntensity<T>(this I3DPointSet<T> pointSet, double minimum, double maximum, Color minimumColour, Color maximumColour) where T : IColourable3DPoint
        {
            if (pointSet == null)
                throw new ArgumentNullException(nameof(pointSet));

            await PopulateColourMap(new ColourMapGreyScale(minimum, maximum, minimumColour, maximumColour), pointSet);
        }

        /// <summary>
        /// Both bounds and every intensity pass through GetLogWithZeroCheck, so the map works in
        /// log10 units. Example: bounds 1 and 1000 give a map from 0 to 3, and an intensity of 100
        /// lands at 2.
        /// </summary>
        public static async void ColourPointsByLogIntensity<T>(this I3DPointSet<T> pointSet, ushort minimum, ushort maximum,
                                                            Color minimumColour, Color maximumColour) where T : IColourable3DPoint
        {
            if (pointSet == null)
                throw new ArgumentNullException(nameof(pointSet));
            await PopulateColourMap(new ColourMapGreyScale(GetLogWithZeroCheck(minimum), GetLogWithZeroCheck(maximum), minimumColour, maximumColour),
                                    pointSet, true);
        }

        /// <summary>
        /// Every point must also be an I3D16BitIntensityPoint, because each is cast to read
        /// Intensity16; any other point makes the cast throw InvalidCastException. Points are
        /// coloured in parallel, and each task writes only its own point.
        /// </summary>
        static Task PopulateColourMap<T>(ColourMap colourMap, I3DPointSet<T> pointSet,
                                      bool useLog = false) where T : IColourable3DPoint
        {
            if (useLog)
                pointSet.AsParallel().ForAll(pt =>
                {
                    SetRGB(colourMap, pt, GetLogWithZeroCheck(((I3D16BitIntensityPoint)pt).Intensity16));
                });
            else
                pointSet.AsParallel().ForAll(pt =>
                {
                    SetRGB(colourMap, pt, ((I3D16BitIntensityPoint)pt).Intensity16);
                });

            return Task.CompletedTask;
        }

        /// <summary>
        /// Copies the map's colour for value into the point's red, green and blue; Alpha is left
        /// unchanged.
        /// </summary>
        static void SetRGB(ColourMap colourMap, IColourable3DPoint point, double value)
        {
            var col = colourMap.GetColor(value);

            point.Red = col.R;
            point.Green = col.G;
            point.Blue = col.B;
        }

        /// <summary>
        /// Log10 with zero mapped to 0, since Log10(0) is negative infinity. Example: 1000 gives 3,
        /// while 1 and 0 both give 0.
        /// </summary>
        static double GetLogWithZeroCheck(ushort value)
        {
            if (value == 0)
                return 0;
            else
                return Math.Log10(value);
        }

        /// <summary>
        /// Colours points by Z on a blue, green, yellow, red gradient between minHeight and
        /// maxHeight, using defaultColor for heights off the scale. maxHeight must differ from
        /// minHeight, because NormaliseToRange divides by their difference.
        /// </summary>
        public static void ColourPointsByElevation<T>(this I3DPointSet<T> pointSet,
                                                   double minHeight,
                                                   double maxHeight,
                                                   Color defaultColor) where T : IColourable3DPoint
        {
            if (pointSet == null)
                throw new ArgumentNullException(nameof(pointSet));

            // A 255 by 1 bitmap is painted with the gradient, with colour stops at the thirds. It
            // is read once into a lookup keyed 0 to 254, so the parallel loop only reads a
            // dictionary.
            var map = new Bitmap(255, 1);

            LinearGradientBrush linearGradientBrush = new LinearGradientBrush(
                new RectangleF(0, 0, 255, 5),
                Color.Black, Color.Black, 0, false);

            ColorBlend colorBlend = new ColorBlend();
            colorBlend.Positions = new[] { 0.0f, 0.33333334f, 0.6666667f, 1.0f };
            colorBlend.Colors = new[] { Color.Blue, Color.Green, Color.Yellow, Color.Red };
            linearGradientBrush.InterpolationColors = colorBlend;
            Graphics g = Graphics.FromImage(map);
            g.FillRectangle(linearGradientBrush, new RectangleF(
                                                    0, 0, map.Width, map.Height));

            var coloursByPixel = new Dictionary<int, Color>();
            for (int i = 0; i < 255; i++)
            {
                coloursByPixel.Add(i, map.GetPixel(i, 0));
            }

            pointSet.AsParallel().ForAll(pt =>
            {
                var col = defaultColor;

                // The cast truncates, so minHeight maps to 0 and maxHeight to 254; for heights 0
                // to 10, Z 5 lands on pixel 127. A height outside the range gives a key missing
                // from the lookup, so TryGetValue sets col to default black, and the black test
                // then swaps in defaultColor.
                var pixel = (int)NormaliseToRange(pt.Z, minHeight, maxHeight, 0, 254);

                coloursByPixel.TryGetValue(pixel, out col);
                if (col.R == 0 && col.G == 0 && col.B == 0)
                    col = defaultColor;

                pt.Red = col.R;
                pt.Green = col.G;
                pt.Blue = col.B;
                // Alpha comes from the gradient pixel or from defaultColor.
                pt.Alpha = col.A;
            });
        }

        public static void ColourPointsWhite<T>(this I3DPointSet<T> pointSet) where T : IColourable3DPoint
        {
            if (pointSet == null)
                throw new ArgumentNullException(nameof(pointSet));

            // Mid-grey 160, 160, 160; FromArgb with three components gives full alpha, 255.
            var col = Color.FromArgb(160, 160, 160);

            pointSet.AsParallel().ForAll(pt =>
            {
                pt.Red = col.R;
                pt.Green = col.G;
                pt.Blue = col.B;
                pt.Alpha = col.A;
            });
        }

        /// <summary>
        /// Normalise a value from a given range to another one
        /// Formula from http://stackoverflow.com/questions/3451553/value-remapping
        /// </summary>
        /// <param name="x">value to normalise</param>
        /// <param name="xMin">Minimum value of original range</param>
        /// <param name="xMax">Maximum value of original range</param>
        /// <param name="min">Minimum value of the target range</param>
        /// <param name="max">Maximum value of the target range</param>
        static double NormaliseToRange(this double x, double xMin, double xMax, double min, double max)
        {
            // xMax must differ from xMin. Example: x 5 remapped from 0–10 into 0–254 gives 127.
            return min + (x - xMin) * (max - min) / (xMax - xMin);
        }

        /// <summary>
        /// Returns a new set of the points whose R lies in [minRange, maxRange], bounds included,
        /// and that also pass IsPointWithinRange with 0 and maxRange as a float. A negative bound
        /// returns an empty set instead.
        /// </summary>
        public static I3DPointSet<T> FilterByRange<T>(this I3DPointSet<T> points, double minRange, double maxRange) where T : I3DCoordinate
        {
            if (minRange < 0 || maxRange < 0 || minRange == double.NaN || maxRange == double.NaN)
                return PointSetFactory.CreateEmptyPointSet<T>();

            return points.Where(point => point.R >= minRange && point.R <= maxRange && point.IsPointWithinRange(0, (float)maxRange)).AsI3DPointSet();
        }
    }
}
