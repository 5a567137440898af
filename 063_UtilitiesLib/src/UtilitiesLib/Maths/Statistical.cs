using System;
using UtilitiesLib.Logs;

namespace UtilitiesLib.Maths
{
    /// <summary>
    /// Some convenience methods for computing statistical properties.
    /// </summary>
    public static class Statistical
    {
        #region Outliers / Percentile
        /// <summary>
        /// Gets the percentile value. This is the value that occurs in place 'k' places from the beginning
        /// of a sorted list of data.
        /// This uses the NIST method.
        /// </summary>
        /// <param name="sortedData"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        public static double GetPercentile(double[] sortedData, double k)
        {
            // Requires data sorted ascending; k of 100 or more returns the maximum.
            if (k >= 100)
            {
                return sortedData[sortedData.Length - 1];
            }

            // Ordinal rank decides only which branch runs; interpolation uses r. For 5 values and
            // k=25, r = 0.25*4+1 = 2, so the result is sortedData[1].
            double ordinalRank = (sortedData.Length + 1) * k / 100;
            double fl = 0;
            double ceil = 0;
            double r = (k / 100 * (sortedData.Length - 1)) + 1;
            if (ordinalRank >= 1)
            {
                fl = sortedData[(int)Math.Floor(r) - 1];
                ceil = sortedData[(int)Math.Floor(r)];
            }
            else
            {
                // Low k clamps to interpolating between the first two values, which needs at least
                // two elements.
                fl = sortedData[0];
                ceil = sortedData[1];
            }

            if (fl == ceil)
            {
                return fl;
            }
            else
            {
                double df = r - Math.Floor(r);

                // Linear interpolation by the fractional part of r; for r=2.5 it returns the
                // midpoint of the 2nd and 3rd values.
                return fl + (df * (ceil - fl));
            }
        }

        /// <summary>
        /// Determines if the first or last sorted value is an outlier. For this reason the definition
        /// of an outlier is where the value is a distance iqrMultiplier*InterquartileRange
        /// away from the end of the distribution.
        /// The returned outlier index hows which value from the sortedvalues is an outlier. Note that this method
        /// only checks the two extremes. All other values are assumed to be inliers.
        /// If neither SortedValues[0] or SortedValues[^1] are outliers, outliers will be 
        /// assigned to 0, and the method will return false;
        /// </summary>
        /// <param name="sortedValues"></param>
        /// <param name="outlierIndex"></param>
        /// <param name="iQRMultiplier">The distance from the value to the end of the distribution is determined from IQRMultiplier*InterquartileRange</param>
        public static bool FindOutlierUsingInterquartileRange(double[] sortedValues, double centre, out int outlierIndex, double iQRMultiplier = 1.5)
        {
            // Only the two extremes are candidates; values in between are never flagged.
            int lowestIndex = 0;
            int highestIndex = sortedValues.Length - 1;
            double percentile25 = GetPercentile(sortedValues, 25);
            double percentile75 = GetPercentile(sortedValues, 75);
            double allowableRange = (percentile75 - percentile25) * iQRMultiplier;
            // An empty array throws here or inside GetPercentile.
            double lowest = sortedValues[lowestIndex];
            double highest = sortedValues[highestIndex];
            // The end farther from the centre is tested first, so when both ends are outliers the
            // more distant one is reported.
            if (centre - lowest > highest - centre)
            {
                if (percentile25 - lowest > allowableRange)
                {
                    outlierIndex = lowestIndex;
                    return true;
                }
                else if (highest - percentile75 > allowableRange)
                {
                    outlierIndex = highestIndex;
                    return true;
                }
            }
            else
            {
                if (highest - percentile75 > allowableRange)
                {
                    outlierIndex = highestIndex;
                    return true;
                }
                else if (percentile25 - lowest > allowableRange)
                {
                    outlierIndex = lowestIndex;
                    return true;
                }
            }

            //You won't detect another outlier here, assume that they're the two inliers.
            outlierIndex = 0;
            return false;
        }
        #endregion
    }
}
