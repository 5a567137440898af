using System;

namespace GarviTor.Utilities.DataProcessing
{
    /// <summary>
    /// Finds the time offset between two rate series sampled at the same fixed interval (e.g. a
    /// camera gyro and a scanner heading rate) from the lag at which they correlate best.
    /// </summary>
    public static class CrossCorrelation
    {
        private const int s_MinimumOverlap = 10;

        /// <summary>
        /// Slides the first numberOfPointsToUse samples of the second series along the first and
        /// takes the position with the highest correlation. The offset is the time in the first
        /// series' time base minus the time in the second's at the match (for a camera as second
        /// series: add it to camera times to get scanner times); the match is the correlation as
        /// a percentage.
        /// </summary>
        public static bool FindTimeOffset(double[] data1, double[] data2, double[] times1, double[] times2,
            out double timeOffset, out double percentageMatch, out string errorMessage, int numberOfPointsToUse)
        {
            timeOffset = 0;
            percentageMatch = 0;

            if (!CheckSeries(data1, times1, data2, times2, out errorMessage))
            {
                return false;
            }

            int length = Math.Min(numberOfPointsToUse, data2.Length);
            if (length < s_MinimumOverlap || length > data1.Length)
            {
                errorMessage = $"Cannot correlate {length} points against a series of {data1.Length}.";
                return false;
            }

            double best = double.NegativeInfinity;
            int bestStart = -1;
            for (int start = 0; start + length <= data1.Length; start++)
            {
                double r = Correlation(data1, start, data2, 0, length, null, double.NegativeInfinity);
                if (r > best)
                {
                    best = r;
                    bestStart = start;
                }
            }

            if (bestStart < 0 || double.IsNaN(best) || double.IsNegativeInfinity(best))
            {
                errorMessage = "No correlation could be found between the two series.";
                return false;
            }

            timeOffset = times1[bestStart] - times2[0];
            percentageMatch = best * 100.0;
            return true;
        }

        /// <summary>
        /// Correlates the two series at every lag that keeps at least numberOfPointsToCorrelate
        /// samples of the shorter series overlapping (start differences up to its length less that
        /// number), leaving out samples of the first series at or below the flag value (gaps).
        /// The offset is the time in the second series' time base minus the time in the first's
        /// (for a phone gyro against a scanner trajectory: scanner time minus phone time).
        /// </summary>
        public static bool FindTimeOffsetForFlagged(double[] data1, double[] data2, double[] times1, double[] times2,
            out double timeOffset, out string errorMessage, int numberOfPointsToCorrelate, double flagValue)
        {
            timeOffset = 0;

            if (!CheckSeries(data1, times1, data2, times2, out errorMessage))
            {
                return false;
            }

            // A coarse search on every tenth lag, then a fine search round its best lag.
            const int coarseStep = 10;
            int maximumLag = Math.Min(data1.Length, data2.Length) - numberOfPointsToCorrelate;
            int bestLag = FindBestLag(data1, data2, -maximumLag, maximumLag, coarseStep, flagValue, out double best);
            if (bestLag != int.MinValue)
            {
                bestLag = FindBestLag(data1, data2, bestLag - coarseStep, bestLag + coarseStep, 1, flagValue, out best);
            }

            if (bestLag == int.MinValue || double.IsNaN(best))
            {
                errorMessage = "No correlation could be found between the two series.";
                return false;
            }

            // Sample i of the first series lines up with sample i + lag of the second.
            int i = Math.Max(0, -bestLag);
            timeOffset = times2[i + bestLag] - times1[i];
            return true;
        }

        private static int FindBestLag(double[] data1, double[] data2, int fromLag, int toLag, int step, double flagValue, out double best)
        {
            best = double.NegativeInfinity;
            int bestLag = int.MinValue;

            for (int lag = fromLag; lag <= toLag; lag += step)
            {
                int start1 = Math.Max(0, -lag);
                int length = Math.Min(data1.Length - start1, data2.Length - (start1 + lag));
                if (length < s_MinimumOverlap)
                {
                    continue;
                }

                double r = Correlation(data1, start1, data2, start1 + lag, length, data1, flagValue);
                if (r > best)
                {
                    best = r;
                    bestLag = lag;
                }
            }

            return bestLag;
        }

        /// <summary>
        /// Pearson correlation of a[startA..] with b[startB..] over length samples, leaving out
        /// samples whose flagged-series value is at or below the flag.
        /// </summary>
        private static double Correlation(double[] a, int startA, double[] b, int startB, int length, double[] flagged, double flagValue)
        {
            double sumA = 0, sumB = 0, sumAA = 0, sumBB = 0, sumAB = 0;
            int n = 0;

            for (int k = 0; k < length; k++)
            {
                double va = a[startA + k];
                double vb = b[startB + k];
                if (flagged != null && flagged[startA + k] <= flagValue)
                {
                    continue;
                }
                if (double.IsNaN(va) || double.IsNaN(vb))
                {
                    continue;
                }

                sumA += va;
                sumB += vb;
                sumAA += va * va;
                sumBB += vb * vb;
                sumAB += va * vb;
                n++;
            }

            if (n < s_MinimumOverlap)
            {
                return double.NegativeInfinity;
            }

            double covariance = sumAB - sumA * sumB / n;
            double varianceA = sumAA - sumA * sumA / n;
            double varianceB = sumBB - sumB * sumB / n;
            if (varianceA <= 0 || varianceB <= 0)
            {
                return double.NegativeInfinity;
            }

            return covariance / Math.Sqrt(varianceA * varianceB);
        }

        private static bool CheckSeries(double[] data1, double[] times1, double[] data2, double[] times2, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (data1 == null || data2 == null || times1 == null || times2 == null || data1.Length == 0 || data2.Length == 0)
            {
                errorMessage = "Both series must hold data to be correlated.";
                return false;
            }

            if (data1.Length != times1.Length || data2.Length != times2.Length)
            {
                errorMessage = "Each series must have one time for each value.";
                return false;
            }

            return true;
        }
    }
}
