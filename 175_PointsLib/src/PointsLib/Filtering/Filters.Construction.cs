/*
 * Each Filter method copies its input into an array once. It then picks an F# predicate object by
 * the selection's tag and returns a new array of the points that pass. For the standard-deviation
 * case, it first computes the mean and standard deviation over that same array and hands them to
 * the predicate. The constructors store the threshold and the selection. The overloads with the
 * arguments swapped forward to the main constructor. parseFilter turns an FParsec parser's result
 * into a filter or an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Builders;
using FParsec;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib.Filtering
{
    // The constructors and Filter methods of the point filters; their names, states and string forms
    // are in FilterBy*.cs, their per-point tests in Builders/FilterHelpers.cs. Above keeps values over
    // the threshold, Below values under it, StandardDeviation values strictly inside
    // mean ± threshold × standard deviation of the points given.

    public sealed partial class FilterSelection
    {
        /// <summary>The tag of each case.</summary>
        public static class Tags
        {
            /// <summary>
            /// These match FilterSelection.Tag. In each Filter switch, any tag other than Above or
            /// Below goes to the default branch, which is the standard-deviation band.
            /// </summary>
            public const int Above = 0;
            public const int Below = 1;
            public const int StandardDev = 2;
        }
    }

    internal static partial class FilterParsing
    {
        /// <summary>
        /// Runs parser over str and builds the filter from what it read; text it cannot read
        /// gives an ArgumentException with the parser's message.
        /// </summary>
        internal static TFilter parseFilter<TParsed, TFilter>(FSharpFunc<CharStream<Unit>, Reply<TParsed>> parser, string str, FSharpFunc<TParsed, TFilter> create)
        {
            // On Success, Item1 is the parsed value. On Failure, Item1 is the error message text.
            var parsed = CharParsers.run(parser, str);
            if (parsed is CharParsers.ParserResult<TParsed, Unit>.Success success)
                return create.Invoke(success.Item1);
            // ParserResult has only Success and Failure, so the cast cannot miss.
            var failure = (CharParsers.ParserResult<TParsed, Unit>.Failure)parsed;
            throw new ArgumentException(failure.Item1, nameof(str));
        }

        /// <summary>The mean and the population standard deviation of the values.</summary>
        internal static Tuple<double, double> MeanAndStandardDeviation(IEnumerable<double> values)
        {
            // Reading into an array lets both averages walk the values without enumerating the
            // source twice. An empty input returns (0, 0) rather than letting Average throw.
            var all = values.ToArray();
            if (all.Length == 0)
                return Tuple.Create(0.0, 0.0);
            double mean = all.Average();
            // Divides by the count, not count - 1. For example, values 2, 4, 4, 4, 5, 5, 7, 9 have
            // mean 5 and squared deviations summing to 32. That gives 32 / 8 = 4, so the standard
            // deviation is 2.
            return Tuple.Create(mean, Math.Sqrt(all.Average(value => (value - mean) * (value - mean))));
        }
    }

    public partial class FilterByRange<a>
    {
        public FilterByRange(double threshold, FilterSelection filterSelection)
        {
            this.threshold = threshold;
            this.filterSelection = filterSelection;
        }

        public FilterByRange(FilterSelection filterSelection, double threshold) : this(threshold, filterSelection)
        {
        }

        /// <summary>Filters the points on their range (distance from the origin).</summary>
        public IEnumerable<a> Filter(IEnumerable<a> points)
        {
            // The array is read twice in the band case, once for the statistics and once for the
            // filtering pass, so a one-shot sequence must be copied first.
            var all = points.ToArray();
            FSharpFunc<a, bool> keep;
            switch (filterSelection.Tag)
            {
                // The Above and Below predicates read the threshold through @this, so they see
                // this filter's current threshold.
                case FilterSelection.Tags.Above:
                    keep = new FilterHelpers.RangeAboveFilter<a> { @this = this };
                    break;
                case FilterSelection.Tags.Below:
                    keep = new FilterHelpers.RangeBelowFilter<a> { @this = this };
                    break;
                default:
                    // The band is relative to the batch being filtered. Ranges 2, 4, 4, 4, 5, 5,
                    // 7, 9 with threshold 1 give 5 ± 2, so only 4, 4, 4, 5 and 5 lie strictly
                    // inside.
                    var stats = FilterParsing.MeanAndStandardDeviation(all.Select(p => p.R));
                    keep = new FilterHelpers.RangeBandFilter<a> { @this = this, Mean = stats.Item1, StdDev = stats.Item2 };
                    break;
            }
            // ToArray runs the predicate once per point now, rather than again on every later
            // enumeration.
            return all.Where(keep.Invoke).ToArray();
        }
    }

    public partial class FilterByReflectance<a>
    {
        public FilterByReflectance(double threshold, FilterSelection filterSelection)
        {
            this.threshold = threshold;
            this.filterSelection = filterSelection;
        }

        public FilterByReflectance(FilterSelection filterSelection, double threshold) : this(threshold, filterSelection)
        {
        }

        /// <summary>
        /// Same pattern as FilterByRange, but on each point's Reflectance.
        /// </summary>
        public IEnumerable<a> Filter(IEnumerable<a> points)
        {
            var all = points.ToArray();
            FSharpFunc<a, bool> keep;
            switch (filterSelection.Tag)
            {
                case FilterSelection.Tags.Above:
                    keep = new FilterHelpers.ReflectanceAboveFilter<a> { @this = this };
                    break;
                case FilterSelection.Tags.Below:
                    keep = new FilterHelpers.ReflectanceBelowFilter<a> { @this = this };
                    break;
                default:
                    var stats = FilterParsing.MeanAndStandardDeviation(all.Select(p => p.Reflectance));
                    keep = new FilterHelpers.ReflectanceBandFilter<a> { @this = this, Mean = stats.Item1, StdDev = stats.Item2 };
                    break;
            }
            return all.Where(keep.Invoke).ToArray();
        }
    }

    public partial class FilterByScaledReflectance<a>
    {
        public FilterByScaledReflectance(double threshold, FilterSelection filterSelection)
        {
            this.threshold = threshold;
            this.filterSelection = filterSelection;
        }

        public FilterByScaledReflectance(FilterSelection filterSelection, double threshold) : this(threshold, filterSelection)
        {
        }

        /// <summary>
        /// Above and Below compare the reflectance scaled to 0..1 over the points given (minimum
        /// to maximum) with the threshold.
        /// </summary>
        public IEnumerable<a> Filter(IEnumerable<a> points)
        {
            var all = points.ToArray();
            // Returns early because Min and Max below would throw on an empty array.
            if (all.Length == 0)
                return all;
            double min = all.Min(p => p.Reflectance);
            // The span is from minimum to maximum over this batch. For reflectances 10, 20 and 30,
            // min is 10 and diff is 20, so 20 sits halfway along that span.
            double diff = all.Max(p => p.Reflectance) - min;
            FSharpFunc<a, bool> keep;
            switch (filterSelection.Tag)
            {
                case FilterSelection.Tags.Above:
                    keep = new FilterHelpers.ScaledAboveFilter<a> { @this = this, min = min, diff = diff };
                    break;
                case FilterSelection.Tags.Below:
                    keep = new FilterHelpers.ScaledBelowFilter<a> { @this = this, min = min, diff = diff };
                    break;
                default:
                    // The band case ignores min and diff. Its statistics come from the unscaled
                    // reflectance values.
                    var stats = FilterParsing.MeanAndStandardDeviation(all.Select(p => p.Reflectance));
                    keep = new FilterHelpers.ScaledBandFilter<a> { @this = this, Mean = stats.Item1, StdDev = stats.Item2 };
                    break;
            }
            return all.Where(keep.Invoke).ToArray();
        }
    }

    public partial class FilterByDeviation<a>
    {
        /// <summary>
        /// Leaves threshold and filterSelection at their defaults. Filter reads
        /// filterSelection.Tag, so a selection must be present before Filter runs.
        /// </summary>
        public FilterByDeviation()
        {
        }

        public FilterByDeviation(double threshold, FilterSelection filterSelection)
        {
            this.threshold = threshold;
            this.filterSelection = filterSelection;
        }

        public IEnumerable<a> Filter(IEnumerable<a> points)
        {
            var all = points.ToArray();
            FSharpFunc<a, bool> keep;
            switch (filterSelection.Tag)
            {
                case FilterSelection.Tags.Above:
                    keep = new FilterHelpers.DeviationAboveFilter<a> { @this = this };
                    break;
                case FilterSelection.Tags.Below:
                    keep = new FilterHelpers.DeviationBelowFilter<a> { @this = this };
                    break;
                default:
                    // Same pattern as FilterByRange, but on each point's Deviation.
                    var stats = FilterParsing.MeanAndStandardDeviation(all.Select(p => p.Deviation));
                    keep = new FilterHelpers.DeviationBandFilter<a> { @this = this, Mean = stats.Item1, StdDev = stats.Item2 };
                    break;
            }
            return all.Where(keep.Invoke).ToArray();
        }
    }

    public partial class FilterByEcho<a>
    {
        public FilterByEcho()
        {
        }

        /// <summary>A filter that keeps the points whose echo is one of echos.</summary>
        public FilterByEcho(IEnumerable<LaserEcho> echos)
        {
            // The sequence is kept as given, and the F# Set built from it here is the one used for
            // membership. OfSeq drops duplicate echoes.
            this.echos = echos;
            this.echoSet = SetModule.OfSeq(echos);
        }
    }
}
