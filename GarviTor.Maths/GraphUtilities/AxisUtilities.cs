using System;

namespace GarviTor.Maths.GraphUtilities
{
    /// <summary>
    /// Graph axis limits and tick spacings on "nice" values (1, 2 or 5 times a power of ten).
    /// </summary>
    public static class AxisUtilities
    {
        /// <summary>
        /// A nice number near the value: the nearest one when round is true, otherwise the
        /// smallest one not below the value.
        /// </summary>
        public static double GetRoundedAxisRange(double value, bool round)
        {
            if (value <= 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return 1;
            }

            double exponent = Math.Floor(Math.Log10(value));
            double fraction = value / Math.Pow(10, exponent);
            double niceFraction;

            if (round)
            {
                niceFraction = fraction < 1.5 ? 1 : fraction < 3 ? 2 : fraction < 7 ? 5 : 10;
            }
            else
            {
                niceFraction = fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10;
            }

            return niceFraction * Math.Pow(10, exponent);
        }

        /// <summary>
        /// Nice limits and tick spacing for each axis that take in its data range with about the
        /// given number of ticks.
        /// </summary>
        public static void GetRoundedAxisRanges(double xMin, double xMax, int xTicks, double yMin, double yMax, int yTicks,
            ref double xAxisMin, ref double xAxisMax, ref double xAxisStep,
            ref double yAxisMin, ref double yAxisMax, ref double yAxisStep)
        {
            RoundedAxis(xMin, xMax, xTicks, out xAxisMin, out xAxisMax, out xAxisStep);
            RoundedAxis(yMin, yMax, yTicks, out yAxisMin, out yAxisMax, out yAxisStep);
        }

        /// <summary>
        /// Limits for two axes drawn with the given lengths so that one data unit has the same
        /// length on both: the axis that needs the larger scale sets it and the other axis range
        /// is widened about its centre. Each axis gets a nice tick spacing for about its tick count.
        /// </summary>
        public static void GetEqualPointsPerAxisLength(double xMin, double xMax, double xAxisLength, int xTicks,
            double yMin, double yMax, double yAxisLength, int yTicks,
            out double xAxisMin, out double xAxisMax, out double yAxisMin, out double yAxisMax,
            out double xAxisStep, out double yAxisStep)
        {
            double unitsPerLength = Math.Max((xMax - xMin) / xAxisLength, (yMax - yMin) / yAxisLength);
            if (unitsPerLength <= 0)
            {
                unitsPerLength = 1 / Math.Max(xAxisLength, yAxisLength);
            }

            double xHalf = unitsPerLength * xAxisLength / 2;
            double yHalf = unitsPerLength * yAxisLength / 2;
            double xCentre = (xMin + xMax) / 2;
            double yCentre = (yMin + yMax) / 2;

            xAxisMin = xCentre - xHalf;
            xAxisMax = xCentre + xHalf;
            yAxisMin = yCentre - yHalf;
            yAxisMax = yCentre + yHalf;

            xAxisStep = GetRoundedAxisRange((xAxisMax - xAxisMin) / Math.Max(xTicks, 1), true);
            yAxisStep = GetRoundedAxisRange((yAxisMax - yAxisMin) / Math.Max(yTicks, 1), true);
        }

        private static void RoundedAxis(double min, double max, int ticks, out double axisMin, out double axisMax, out double step)
        {
            double range = GetRoundedAxisRange(max - min, false);
            step = GetRoundedAxisRange(range / Math.Max(ticks - 1, 1), true);
            axisMin = Math.Floor(min / step) * step;
            axisMax = Math.Ceiling(max / step) * step;
            if (axisMax <= axisMin)
            {
                axisMax = axisMin + step;
            }
        }
    }
}
