/*
 * Static helpers treat an NDimensionalCuboid as a list of per-axis Intervals and use Zip to pair
 * each axis with the matching coordinate of a VectorNd or the matching interval of another cuboid.
 * Every two-argument operation first checks that the dimensions agree; otherwise it returns
 * whatever raiseReflectiveArgumentException produces for the named argument. The per-axis results
 * are then combined: All for containment, componentwise max and min for intersection and bounding
 * union, a sum for the Manhattan measures, an arg-max over axes for the infinity measures, and a
 * clamped product for volume. No state is shared between calls.
 */
using System;
using System.Linq;

namespace MathsLib.Geometry {
    public static class NDimensionalCuboids {
        /// <summary>
        /// Both ends are inclusive, so a coordinate equal to Min or Max counts as inside. A
        /// zero-dimension cuboid contains the empty vector, because All over no pairs is true. A
        /// NaN coordinate fails every comparison and so is never contained.
        /// </summary>
        public static bool contains(NDimensionalCuboid @this, VectorNd vec) {
            if (vec.Count == @this.Dimension) {
                return vec.Elements.ToArray().Zip(@this.Intervals).All(coordinateAndInterval => {
                    double v = coordinateAndInterval.Item1;
                    Interval interval = coordinateAndInterval.Item2;
                    return interval.Min <= v && interval.Max >= v;
                });
            } else {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<bool>(Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<VectorNd>(vec, "vec"), "Dimension does not match");
            }

        }

        /// <summary>
        /// Each axis keeps the larger Min and the smaller Max. Disjoint inputs are not rejected:
        /// [0,1] and [2,3] give [2,1], an interval with Min above Max, which volume then counts as
        /// width 0.
        /// </summary>
        public static NDimensionalCuboid intersect(NDimensionalCuboid @this, NDimensionalCuboid other) {
            if (other.Dimension == @this.Dimension) {
                return new NDimensionalCuboid(@this.Intervals.Zip(other.Intervals, (first, second) => new Interval(Math.Max(first.Min, second.Min), Math.Min(first.Max, second.Max))).ToArray());
            } else {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<NDimensionalCuboid>(Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<NDimensionalCuboid>(other, "other"), "Dimension does not match");
            }
        }

        /// <summary>
        /// Produces the smallest axis-aligned box that covers both cuboids, not their set union:
        /// [0,1] and [2,3] give [0,3], which also covers the gap between them.
        /// </summary>
        public static NDimensionalCuboid boxedUnion(NDimensionalCuboid @this, NDimensionalCuboid other) {
            if (other.Dimension == @this.Dimension) {
                return new NDimensionalCuboid(@this.Intervals.Zip(other.Intervals, (first, second) => new Interval(Math.Min(first.Min, second.Min), Math.Max(first.Max, second.Max))).ToArray());
            } else {
            return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<NDimensionalCuboid>(Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<NDimensionalCuboid>(other, "other"), "Dimension does not match");
            }
        }

        /// <summary>
        /// Sums how far the vector lies outside each axis interval, so a point inside the cuboid
        /// gives 0.
        /// </summary>
        public static double manhattenDistance(NDimensionalCuboid @this, VectorNd vec) {
            if (vec.Count == @this.Dimension) {
                return @this.Intervals.Zip(vec.Elements.ToArray()).Aggregate(0.0, (acc, intervalAndPoint) => {
                    var interval = intervalAndPoint.Item1;
                    var point = intervalAndPoint.Item2;
                    double axisDistance;
                    if (interval.Min <= point && interval.Max >= point) {
                        axisDistance = 0.0;
                    } else {
                        // Outside the interval only one of the two differences is positive, and
                        // Max picks it: for [0,2] and point 5, max(-5, 3) = 3.
                        axisDistance = Math.Max(interval.Min - point, point - interval.Max);
                    }
                    return acc + axisDistance;
                });
            } else {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<double>(Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<VectorNd>(vec, "vec"), "Dimension does not match");
            }
        }

        public static double manhattanBoundaryDistance(NDimensionalCuboid @this, VectorNd vec) {
            if (vec.Count == @this.Dimension) {
                return @this.Intervals.Zip(vec.Elements.ToArray()).Aggregate(0.0, (acc, intervalAndPoint) => {
                    Interval interval = intervalAndPoint.Item1;
                    double point = intervalAndPoint.Item2;
                    // Unlike manhattenDistance, this measures to the nearer bound even when the
                    // point is inside: [0,10] with point 3 adds min(3, 7) = 3. Any axis with Min
                    // above Max, such as one from a disjoint intersection, makes the whole sum
                    // positive infinity.
                    return acc + (interval.Min <= interval.Max ? Math.Min(Math.Abs(interval.Min - point), Math.Abs(interval.Max - point)) : Double.PositiveInfinity);
                });
            } else {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<double>(Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<VectorNd>(vec, "vec"), "Dimension does not match");
            }
        }

        /// <summary>
        /// Finds the axis on which the vector lies farthest outside the cuboid, using the same
        /// per-axis distance as manhattenDistance. It returns that axis's interval together with
        /// the vector's coordinate on it, not the distance itself.
        /// </summary>
        public static Tuple<Interval, double> infinityDistance(NDimensionalCuboid @this, VectorNd vec) {
            if (vec.Count == @this.Dimension) {
                var pairs = @this.Intervals.Zip(vec.Elements.ToArray());
                var checkedPairs = pairs.ToArray();
                Func<Interval, double, double> axisDistance = (interval, point) => (interval.Min <= point && interval.Max >= point) ? 0.0 : Math.Max(interval.Min - point, point - interval.Max);
                if (checkedPairs == null) {
                    throw new ArgumentNullException("array");
                } else if (checkedPairs.Length == 0) {
                    // A zero-dimension cuboid with an empty vector passes the dimension check and
                    // ends here with ArgumentException carrying the F# empty-input message.
                    throw new ArgumentException(Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
                } else {
                    var pairArray = pairs.ToArray();
                    var farthest = pairArray[0];
                    var interval = farthest.Item1;
                    var point = farthest.Item2;

                    double farthestDistance = axisDistance(interval, point);
                    int j = 1;
                    while (j < pairArray.Length) {
                        var candidate = pairArray[j];
                        var candidateInterval = candidate.Item1;
                        var candidatePoint = candidate.Item2;
                        double distance = axisDistance(candidateInterval, candidatePoint);
                        // The strict comparison keeps the earliest axis on ties, so a point inside
                        // the cuboid, where every distance is 0, returns axis 0.
                        if (distance > farthestDistance) {
                            farthestDistance = distance;
                            farthest = candidate;
                        }
                        j++;
                    }
                    return new Tuple<Interval, double>(farthest.Item1, farthest.Item2);
                }
            } else {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<Tuple<Interval, double>>(Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<VectorNd>(vec, "vec"), "Dimension does not match");
            }
        }

        /// <summary>
        /// Same arg-max over axes as infinityDistance, but each axis is scored with the boundary
        /// distance of manhattanBoundaryDistance. An axis with Min above Max scores positive
        /// infinity, and the first such axis wins because later infinities never compare greater.
        /// </summary>
        public static Tuple<Interval, double> infinityBoundaryDistance(NDimensionalCuboid @this, VectorNd vec) {
            if (vec.Count == @this.Dimension) {
                var pairs = @this.Intervals.Zip(vec.Elements.ToArray());
                var checkedPairs = pairs.ToArray();
                Func<Interval, double, double> axisDistance = (interval, point) => (interval.Min <= interval.Max) ? Math.Min(Math.Abs(interval.Min - point), Math.Abs(interval.Max - point)) : Double.PositiveInfinity;
                if (checkedPairs == null) {
                    throw new ArgumentNullException("array");
                } else if (checkedPairs.Length == 0) {
                    throw new ArgumentException(Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
                } else {
                    var pairArray = pairs.ToArray();
                    var farthest = pairArray[0];
                    var interval = farthest.Item1;
                    var point = farthest.Item2;

                    double farthestDistance = axisDistance(interval, point);
                    int j = 1;
                    while (j < pairArray.Length) {
                        var candidate = pairArray[j];
                        var candidateInterval = candidate.Item1;
                        var candidatePoint = candidate.Item2;
                        double distance = axisDistance(candidateInterval, candidatePoint);
                        if (distance > farthestDistance) {
                            farthestDistance = distance;
                            farthest = candidate;
                        }
                        j++;
                    }
                    return new Tuple<Interval, double>(farthest.Item1, farthest.Item2);
                }
            } else {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<Tuple<Interval, double>>(Microsoft.FSharp.Quotations.FSharpExpr.ValueWithName<VectorNd>(vec, "vec"), "Dimension does not match");
            }
        }

        /// <summary>
        /// Multiplies the axis widths starting from 1.0, clamping negative widths to 0, so any
        /// inverted interval yields 0 and a cuboid with no axes has volume 1. Example: [0,2] by
        /// [1,4] gives 1·2·3 = 6.
        /// </summary>
        public static double volume(NDimensionalCuboid @this) => @this.Intervals.Aggregate(1.0, (acc, interval) => (acc * Math.Max(0.0, interval.Max - interval.Min)));
    }
}
