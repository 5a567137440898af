/*
 * Linearly resamples a sampled curve onto evenly spaced x positions. After checking the inputs it
 * computes how many steps fit between the first and last x. It then walks the output positions
 * once, moving a single segment index forward through the input, so the pass is linear in input
 * plus output length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Utilities.DataProcessing
{
    public static class Interpolation
    {
        /// <summary>
        /// Linearly resamples y(x) at x0, x0 + interval, ... up to the last x. The x values must
        /// rise; repeated x values keep the first sample.
        /// </summary>
        public static bool ResampleOnFixedX(IEnumerable<double> xValues, IEnumerable<double> yValues, double interval,
            out IEnumerable<double> resampledX, out IEnumerable<double> resampledY, out string errorMessage)
        {
            resampledX = Enumerable.Empty<double>();
            resampledY = Enumerable.Empty<double>();
            errorMessage = string.Empty;

            // Null inputs become empty arrays, so they fail the checks below with a message
            // instead of throwing.
            var x = xValues?.ToArray() ?? Array.Empty<double>();
            var y = yValues?.ToArray() ?? Array.Empty<double>();

            if (x.Length != y.Length)
            {
                errorMessage = $"Cannot resample: {x.Length} x values but {y.Length} y values.";
                return false;
            }

            if (x.Length < 2)
            {
                errorMessage = "Cannot resample fewer than two samples.";
                return false;
            }

            // Written this way so that a NaN interval fails too.
            if (!(interval > 0))
            {
                errorMessage = "The resampling interval must be positive.";
                return false;
            }

            for (int i = 1; i < x.Length; i++)
            {
                // Equal neighbours pass; only a fall is rejected.
                if (x[i] < x[i - 1])
                {
                    errorMessage = $"Cannot resample: the x values fall at sample {i}.";
                    return false;
                }
            }

            // The 1e-9 absorbs rounding so that an end which lands on a step is kept. For example,
            // x from 0 to 1 with interval 0.25 gives 4 + 1 = 5 points.
            long count = (long)Math.Floor((x[x.Length - 1] - x[0]) / interval + 1e-9) + 1;
            // Only the initial capacity is capped at int.MaxValue; the loop still runs count
            // times.
            var newX = new List<double>((int)Math.Min(count, int.MaxValue));
            var newY = new List<double>(newX.Capacity);

            int segment = 0;
            for (long k = 0; k < count; k++)
            {
                double xk = x[0] + k * interval;
                // Because xk only rises, the segment only moves forward. It stops at the last pair
                // so that segment + 1 stays in range.
                while (segment < x.Length - 2 && x[segment + 1] <= xk)
                {
                    segment++;
                }

                double x0 = x[segment], x1 = x[segment + 1];
                // Clamping holds any overshoot at the end of the data. A zero-width segment gives
                // fraction 0 instead of dividing by zero. Example: xk 2.5 between x 2 and 4 with y
                // 10 and 20 gives fraction 0.25 and y 12.5.
                double fraction = x1 > x0 ? Math.Clamp((xk - x0) / (x1 - x0), 0, 1) : 0;
                newX.Add(xk);
                newY.Add(y[segment] + fraction * (y[segment + 1] - y[segment]));
            }

            resampledX = newX;
            resampledY = newY;
            return true;
        }
    }
}
