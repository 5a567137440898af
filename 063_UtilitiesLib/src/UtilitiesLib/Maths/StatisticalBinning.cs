/*
 * Counts numeric values into a fixed number of equal-width bins between a minimum and maximum and
 * returns each count with a Range describing its bin. The convenience overloads either take the
 * data's own min and max with hard limits or unpack a BinGroup, and both end in the six-argument
 * Binning. That method decides whether an end needs an extra out-of-limit bin and lays out the
 * ranges from the remaining bin count. It then drops values the limit rules exclude and places
 * each value by index arithmetic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Maths;

namespace UtilitiesLib.Maths
{
    /// <summary>
    /// Contains the count of the number of values within a given range.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class Bin<T>
        where T: IComparable<T>, IConvertible
    {
        public int Count { get; }
        public Range<T> Span { get; }

        /// <summary>
        /// Binning builds one of these per index, pairing the count at that index with the range at
        /// the same index.
        /// </summary>
        public Bin(int count, Range<T> span)
        {
            Count = count;
            Span = span;
        }
    }

    /// <summary>
    /// A utility class that statisically bins information.
    /// </summary>
    public static class StatisticalBinning
    {
        #region Simple Binning

        public static List<Bin<double>> Binning(IEnumerable<double> source, int totalBins)
        {
            var sourceData = source?.ToList() ?? new List<double>();
            // A null or empty source gives an empty list, since there is no min or max to span.
            if (source == null || sourceData.Count == 0)
            {
                return new List<Bin<double>>();
            }
            else
            {
                // The data's own min and max become hard limits, so every value is counted; the
                // original source is passed on and enumerated a second time.
                return Binning(source, totalBins, sourceData.Min(), sourceData.Max(),
                    BinLimitHandling.HardLimit, BinLimitHandling.HardLimit);
            }
        }

        public static List<Bin<double>> Binning(BinGroup binGroup)
        {
            return Binning(binGroup.Source, binGroup.TotalBins, binGroup.MinValue,
                binGroup.MaxValue, binGroup.LowerLimit, binGroup.UpperLimit);
        }

        /// <summary>
        /// Bins the source data based upon the total number of bins and their position. Values that lie
        /// outside the range are defined by the binLimitType. Binning does not guarentee all bins to be the same size.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="totalBins"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="lowerLimit"></param>
        /// <param name="upperLimit"></param>
        /// <returns></returns>
        public static List<Bin<double>> Binning(IEnumerable<double> source, int totalBins, double minValue,
            double maxValue, BinLimitHandling lowerLimit, BinLimitHandling upperLimit)
        {
            var sourceData = source?.ToList() ?? new List<double>();
            // Both flags are false for empty input, so no out-of-limit bin is reserved and all
            // ranges are laid out with zero counts.
            bool hasValuesGreaterThanMax = sourceData.Count > 0 ? sourceData.Max() > maxValue : false;
            bool hasValuesLessThanMin = sourceData.Count > 0 ? sourceData.Min() < minValue : false;
            int indexOffset = 0;
            int totalBinsReduction = 0;
            var ranges = new Range<double>[totalBins];

            //Check to see if we have to add the out of limit bin replacements
            if (upperLimit == BinLimitHandling.OutOfLimitIndependent && hasValuesGreaterThanMax)
            {
                // The last index is reserved for values above maxValue, so one fewer bin shares
                // the min-to-max span; the loop fills that slot when it reaches the highest
                // regular bin.
                totalBinsReduction = 1;
            }

            if (lowerLimit == BinLimitHandling.OutOfLimitIndependent && hasValuesLessThanMin)
            {
                // Index 0 becomes the underflow bin, open at both ends, and regular bins start at
                // index 1.
                indexOffset = 1;
                ranges[0] = new Range<double>(double.MinValue, minValue, RangeEqualityType.Exclusive, RangeEqualityType.Exclusive);
            }

            //if its out of limit then we subtract one off the totalBins for calculation
            var bins = new int[totalBins];

            // Width of each regular bin. For example, min 0, max 10 and 5 bins with hard limits
            // give 10/5 = 2, so [0,2), [2,4), [4,6), [6,8), [8,10]; with an underflow bin reserved
            // the width becomes 10/4 = 2.5.
            double decimalPlaceOfPercentages = (maxValue - minValue) / (totalBins - indexOffset - totalBinsReduction);
            double currentPoint = minValue;

            #region Pre-Loading Ranges

            // C# evaluates constructor arguments left to right, so each "currentPoint +=" makes
            // the old value a bin's lower bound and the advanced value its upper bound. The
            // highest-bin test comes first, so with a single regular bin the upper-limit rule
            // decides its shape.
            for (int i = indexOffset; i < totalBins - totalBinsReduction; i++)
            {
                //Highest Bin
                if (i + 1 == totalBins - totalBinsReduction)
                {
                    if (BinLimitHandling.Exclusive == upperLimit)
                    {
                        ranges[i] = new Range<double>(currentPoint, maxValue, RangeEqualityType.Inclusive, RangeEqualityType.Exclusive);
                    }
                    else if (BinLimitHandling.HardLimit == upperLimit || !hasValuesGreaterThanMax)
                    {
                        // This branch is reached for HardLimit, and for the out-of-limit modes
                        // when nothing lies above maxValue, so the top bin includes maxValue
                        // itself.
                        ranges[i] = new Range<double>(currentPoint, maxValue, RangeEqualityType.Inclusive, RangeEqualityType.Inclusive);
                    }
                    else if (BinLimitHandling.OutOfLimitIndependent == upperLimit)
                    {
                        // Only reached when the last slot was reserved at the start, so i + 1 is
                        // that slot. The regular top bin stops short of maxValue and the overflow
                        // range runs to double.MaxValue with the Range constructor's default
                        // equality types.
                        ranges[i] = new Range<double>(currentPoint, maxValue, RangeEqualityType.Inclusive, RangeEqualityType.Exclusive);
                        ranges[i + 1] = new Range<double>(maxValue, double.MaxValue);
                    }
                    else
                    {
                        // OutOfLimitCombined with values above maxValue stretches the top regular
                        // bin to double.MaxValue so those values share it.
                        ranges[i] = new Range<double>(currentPoint, double.MaxValue, RangeEqualityType.Inclusive, RangeEqualityType.Inclusive);
                    }
                }
                //Lowest Bin
                else if (i == indexOffset)
                {
                    if (BinLimitHandling.Exclusive == lowerLimit)
                    {
                        // An Exclusive lower limit opens the first bin at both ends; values equal
                        // to minValue are filtered out below.
                        ranges[i] = new Range<double>(currentPoint, currentPoint += decimalPlaceOfPercentages,
                           RangeEqualityType.Exclusive, RangeEqualityType.Exclusive);
                    }
                    else if (BinLimitHandling.OutOfLimitCombined == lowerLimit && hasValuesLessThanMin)
                    {
                        // OutOfLimitCombined with values below minValue stretches the first bin
                        // down to double.MinValue, and the index clamp sends those values here.
                        ranges[i] = new Range<double>(double.MinValue, currentPoint += decimalPlaceOfPercentages,
                           RangeEqualityType.Inclusive, RangeEqualityType.Inclusive);
                    }
                    else
                    {
                        ranges[i] = new Range<double>(currentPoint, currentPoint += decimalPlaceOfPercentages,
                           RangeEqualityType.Inclusive, RangeEqualityType.Exclusive);
                    }
                }
                else
                {
                    ranges[i] = new Range<double>(currentPoint, currentPoint += decimalPlaceOfPercentages,
                       RangeEqualityType.Inclusive, RangeEqualityType.Exclusive);
                }
            }
            #endregion

            #region Evaluations
            IEnumerable<double> filteredSource;
            // Filtering runs only when an end drops values; the out-of-limit modes keep everything
            // and rely on the clamp. PLINQ order does not matter because values are only counted.
            if (upperLimit == BinLimitHandling.HardLimit || upperLimit == BinLimitHandling.Exclusive ||
                lowerLimit == BinLimitHandling.HardLimit || lowerLimit == BinLimitHandling.Exclusive)
            {
                filteredSource = sourceData.AsParallel().Where(x =>
                {
                    // HardLimit drops values strictly beyond a limit but keeps the limit value,
                    // while Exclusive also drops a value equal to it.
                    if (upperLimit == BinLimitHandling.HardLimit && x > maxValue) return false;
                    if (upperLimit == BinLimitHandling.Exclusive && x >= maxValue) return false;

                    if (lowerLimit == BinLimitHandling.HardLimit && x < minValue) return false;
                    if (lowerLimit == BinLimitHandling.Exclusive && x <= minValue) return false;
                    return true;
                });
            }
            else
            {
                filteredSource = sourceData;
            }

            foreach (var val in filteredSource)
            {
                // Counts come from this arithmetic alone; the Range objects above are attached as
                // labels and never tested against values. Take min 0, max 10, 5 bins, with the
                // underflow bin reserved (width 2.5, offset 1). Value -3 gives floor(-1.2)+1 = -1,
                // clamped to 0, and value 7.5 gives 3+1 = 4, the top bin.
                int index = (int)Math.Floor((val - minValue) / decimalPlaceOfPercentages) + indexOffset; //Math.Floor does the Floor

                //Needed for if the value is right on the very far Bound.
                if (index >= totalBins)
                {
                    // Catches maxValue itself in the hard-limit layout (10 with width 2 gives 5,
                    // clamped to 4) and values far above maxValue in the out-of-limit modes.
                    index = totalBins - 1;
                }
                else if (index < 0)
                {
                    // Values below minValue land at index 0, which is either the underflow bin or
                    // the first bin stretched to double.MinValue.
                    index = 0;
                }

                bins[index] += 1;
            }
            #endregion

            // Pairs each count with the range at the same index, in bin order.
            return Enumerable.Range(0, totalBins).Select(x => new Bin<double>(bins[x], ranges[x])).ToList();
        }
        #endregion
    }
}
