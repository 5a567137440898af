/*
 * Bundles the six arguments of the full StatisticalBinning.Binning overload into one immutable
 * value. These are the source values, the bin count, the span limits and how values beyond each
 * limit are handled.
 */
using System.Collections.Generic;

namespace UtilitiesLib.Maths
{
    /// <summary>
    /// Binning properties used when binning.
    /// </summary>
    public struct BinGroup
    {
        public int TotalBins { get; }
        public double MinValue { get; }
        public double MaxValue { get; }
        public IEnumerable<double> Source { get; }
        public BinLimitHandling LowerLimit { get; }
        public BinLimitHandling UpperLimit { get; }

        /// <summary>
        /// Source is stored as given and is only enumerated when Binning runs.
        /// </summary>
        public BinGroup(IEnumerable<double> source, int totalBins, double minValue, double maxValue, BinLimitHandling lowerLimit, BinLimitHandling upperLimit)
        {
            Source = source;
            TotalBins = totalBins;
            MinValue = minValue;
            MaxValue = maxValue;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }
    }
}
