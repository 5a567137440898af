/*
 * Holds a selection mode and threshold for filtering laser points by reflectance. Its label reads
 * differently in standard-deviation mode, and it shares the range filter's '#'-separated serialise
 * and parse round trip.
 */
using FParsec;
using LocalisationLib;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PointsLib.Filtering
{
    [Serializable]
    public partial class FilterByReflectance<a> : IPointFilter<a> where a : ILaserPoint
    {
        internal double threshold;
        internal FilterSelection filterSelection;

        public string FilterName => LocalisationLib.Filtering.FILTER_BY_REFLECTANCE;

        public string FilterState
        {
            get
            {
                // Above and Below share one format, the selection's display text plus the
                // threshold to 4 decimals; the remaining case, StandardDeviation, fills the
                // localised template with the raw threshold instead.
                switch (filterSelection)
                {
                    case FilterSelection _ when filterSelection.IsAbove:
                        return $"{Filtering.filterSelectionDisplayString(filterSelection)} {threshold.ToString("F4", CultureInfo.InvariantCulture)}";
                    case FilterSelection _ when filterSelection.IsBelow:
                        return $"{Filtering.filterSelectionDisplayString(filterSelection)} {threshold.ToString("F4", CultureInfo.InvariantCulture)}";
                    default:
                        // string.Format without a provider formats the threshold in the current
                        // culture, unlike the invariant 'F4' of the other branches.
                        return string.Format(LocalisationLib.Filtering.STANDARD_DEV_WITHIN, threshold);
                }
            }
        }

        public string SerialiseToString()
        {
            // Output looks like '#<assembly-qualified name>#<selection>#<threshold to 6
            // decimals>'; the parser below reads a '#<selection>#<number>' string.
            return $"#{GetType().AssemblyQualifiedName}#{FilterParsing.createFilterSelectionString(filterSelection)}#{threshold.ToString("F6", CultureInfo.InvariantCulture)}";
        }

        public static FilterByReflectance<a> CreateFromString(string str)
        {
            var parser = Primitives.op_DotGreaterGreaterDot(
                Primitives.op_DotGreaterGreater(
                    Primitives.op_GreaterGreaterDot(CharParsers.skipString<Unit>("#"), FilterParsing.parseFilterSelection),
                    CharParsers.skipString<Unit>("#")),
                CharParsers.pfloat<Unit>());

            return FilterParsing.parseFilter(parser, str, FSharpFunc<Tuple<FilterSelection, double>, FilterByReflectance<a>>.FromConverter(result => new FilterByReflectance<a>(result.Item1, result.Item2)));
        }

        string IPointFilter.FilterName => FilterName;

        string IPointFilter.FilterState => FilterState;

        IEnumerable<a> IPointFilter<a>.Filter(IEnumerable<a> points)
        {
            return Filter(points);
        }

        string IPointFilter<a>.SerialiseToString()
        {
            return SerialiseToString();
        }
    }
}
