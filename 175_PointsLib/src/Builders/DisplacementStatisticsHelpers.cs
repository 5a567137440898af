/*
 * Helpers for displacement statistics: a field-by-field equality test, the tilt of a point's
 * displacement from the vertical axis in degrees, and three function objects that work on
 * time-stamped statistics. KeyValuePairToTuple turns dictionary entries into (time, statistics)
 * tuples. TimeSelector picks the time out of such a tuple. DisplacementRateCalculator takes two
 * such tuples and yields a rate sample at their midpoint time. Each function object keeps no state
 * and exposes a shared Instance, so one object can be reused everywhere.
 */
using System;
using System.Collections.Generic;
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.Units;
using Tuple = System.Tuple;

// ReSharper disable once CheckNamespace

namespace Builders
{
    using FS = Microsoft.FSharp.Core;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    internal static class DisplacementStatisticsHelpers
    {
        /// <summary>
        /// Compares the minimum, average and maximum displacement vectors, then the projected
        /// movement, the projected standard deviation, the average tilt angle and the matched
        /// count, in that order, and returns false at the first field that differs; the unitVar
        /// argument is not read.
        /// </summary>
        internal static bool DisplacementStatisticsEquals(DisplacementStatistics @this, DisplacementStatistics obj, Unit unitVar)
        {
            if (@this.minimumDisplacementVector.Equals(obj.minimumDisplacementVector))
            {
                if (@this.averageDisplacementVector.Equals(obj.averageDisplacementVector))
                {
                    if (@this.maximumDisplacementVector.Equals(obj.maximumDisplacementVector))
                    {
                        // The doubles are compared so that two NaN values count as equal. For NaN
                        // against NaN the first test fails, thisValue != thisValue is true and
                        // objValue == objValue is false, giving 1. For 1.0 against NaN the result
                        // is 0.
                        double thisValue = @this.projectedMovementValue;
                        double objValue = obj.projectedMovementValue;
                        int movementEqual;

                        if (thisValue == objValue)
                            movementEqual = 1;
                        else if (thisValue != thisValue)
                            movementEqual = !(objValue == objValue) ? 1 : 0;
                        else
                            movementEqual = 0;

                        if (movementEqual != 0)
                        {
                            // The same NaN-aware rule is applied to the standard deviation,
                            // reusing the two locals.
                            thisValue = @this.projectedStandardDevValue;
                            objValue = obj.projectedStandardDevValue;
                            int standardDevEqual;

                            if (thisValue == objValue)
                                standardDevEqual = 1;
                            else if (thisValue != thisValue)
                                standardDevEqual = !(objValue == objValue) ? 1 : 0;
                            else
                                standardDevEqual = 0;

                            if (standardDevEqual != 0)
                            {
                                Angle thisTiltAngle = @this.averageTiltAngle;

                                if (thisTiltAngle.Equals(obj.averageTiltAngle))
                                {
                                    if (@this.matchedCountValue == obj.matchedCountValue)
                                        return true;
                                    else
                                        return false;
                                }
                                else
                                    return false;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Converts the angle between the displacement and the z unit vector from radians to
        /// degrees; for example, π/2 radians gives 90.
        /// </summary>
        internal static double AngleFromZhatDegrees(IDisplacedPoint pt) => pt.Displacement.AngleBetween(Vector3d.Zhat).InPositiveRadians * 180 / Math.PI;

        [Serializable]
        internal sealed class TimeSelector : FSharpFunc<Tuple<DateTime, DisplacementStatistics>, DateTime>
        {
            internal static readonly TimeSelector Instance = new TimeSelector();

            internal TimeSelector()
            {
            }

            /// <summary>
            /// Returns the time stamp and drops the statistics.
            /// </summary>
            public override DateTime Invoke(Tuple<DateTime, DisplacementStatistics> timeAndStatistics)
            {
                return timeAndStatistics.Item1;
            }
        }

        [Serializable]
        internal sealed class KeyValuePairToTuple : FSharpFunc<KeyValuePair<DateTime, DisplacementStatistics>, Tuple<DateTime, DisplacementStatistics>>
        {
            internal static readonly KeyValuePairToTuple Instance = new KeyValuePairToTuple();

            internal KeyValuePairToTuple()
            {
            }

            /// <summary>
            /// Copies the entry's key and value, in that order, into a reference tuple.
            /// </summary>
            public override Tuple<DateTime, DisplacementStatistics> Invoke(KeyValuePair<DateTime, DisplacementStatistics> entry)
            {
                return new Tuple<DateTime, DisplacementStatistics>(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Pairs the midpoint time between two displacement samples with the change in movement (in metres)
        /// between them divided by the elapsed time (in seconds).
        /// </summary>
        [Serializable]
        internal sealed class DisplacementRateCalculator : FSharpFunc<Tuple<Tuple<DateTime, DisplacementStatistics>, Tuple<DateTime, DisplacementStatistics>>, Tuple<DateTime, DisplacementRateStatistics>>
        {
            internal static readonly DisplacementRateCalculator Instance = new DisplacementRateCalculator();

            internal DisplacementRateCalculator()
            {
            }

            public override Tuple<DateTime, DisplacementRateStatistics> Invoke(Tuple<Tuple<DateTime, DisplacementStatistics>, Tuple<DateTime, DisplacementStatistics>> samples)
            {
                var statsT1 = samples.Item1;
                var statsT2 = samples.Item2;
                // The span runs from the first sample to the second, so it is negative if the pair
                // is in reverse order. Half its ticks are added to the first time to get the
                // midpoint; for example, 10:00:00 and 10:00:10 give 10:00:05.
                var timeSpan = statsT2.Item1 - statsT1.Item1;
                var t = statsT1.Item1 + new TimeSpan(timeSpan.Ticks / 2);

                // The projected movement values are read as metres before they are subtracted.
                var displacementt2 = Distance.NewMetres(statsT2.Item2.projectedMovementValue).InMetres.UnitValue;
                var displacementt1 = Distance.NewMetres(statsT1.Item2.projectedMovementValue).InMetres.UnitValue;

                // The rate is the change in movement over the elapsed seconds: 0.002 m at t1 and
                // 0.004 m at t2, ten seconds apart, give 0.0002 m/s. Equal times divide by zero
                // seconds and give an infinite or NaN double.
                var velocityStats = new DisplacementRateStatistics((displacementt2 - displacementt1) / timeSpan.TotalSeconds);
                return new Tuple<DateTime, DisplacementRateStatistics>(t, velocityStats);
            }
        }
    }
}
