using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Maths
{
    public static class Filtering
    {
        /// <summary>
        /// The mean of a window of the given width centred on each value; near the ends the window
        /// is cut to the values that exist, so the output has as many values as the input.
        /// </summary>
        public static IEnumerable<double> MovingMeanWindow(IEnumerable<double> values, int windowWidth)
        {
            var data = values as IList<double> ?? values.ToList();
            int before = Math.Max(windowWidth, 1) / 2;
            int after = Math.Max(windowWidth, 1) - 1 - before;

            for (int i = 0; i < data.Count; i++)
            {
                int start = Math.Max(0, i - before);
                int end = Math.Min(data.Count - 1, i + after);
                double sum = 0;
                for (int j = start; j <= end; j++)
                {
                    sum += data[j];
                }
                yield return sum / (end - start + 1);
            }
        }
    }
}
