/*
 * Holds a selection mode and threshold for filtering laser points on scaled reflectance. It
 * formats a label whose wording depends on the mode, and serialises to and parses from a
 * '#'-separated string of type name, selection and threshold.
 */
using FParsec;
using LocalisationLib;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PointsLib.Filtering
{
    /// <summary>
    /// Methods for filtering on scaled reflectance.
    /// </summary>
    [Serializable]
    public partial class FilterByScaledReflectance<a> : IPointFilter<a> where a : ILaserPoint
    {
        internal double threshold;
        internal FilterSelection filterSelection;

        public string FilterName => LocalisationLib.Filtering.FILTER_BY_SCALED_REFLECTANCE;

        public string FilterState
        {
            get
            {
                // Above and Below print the display text and a 4-decimal invariant threshold;
                // StandardDeviation, the only remaining case, goes to the default branch and puts
                // the threshold into the localised template.
                switch (filterSelection)
                {
                    case FilterSelection _ when filterSelection.IsAbove:
                        return $"{Filtering.filterSelectionDisplayString(filterSelection)} {threshold.ToString("F4", CultureInfo.InvariantCulture)}";
                    case FilterSelection _ when filterSelection.IsBelow:
                        return $"{Filtering.filterSelectionDisplayString(filterSelection)} {threshold.ToString("F4", CultureInfo.InvariantCulture)}";
                    default:
                        return string.Format(LocalisationLib.Filtering.STANDARD_DEV_WITHIN, threshold);
                }
            }
        }

        public string SerialiseToString()
        {
            // Six decimals in invariant culture, e.g. 0.5 becomes 0.500000, so the '.' separator
            // parses back with pfloat whatever the locale.
            return $"#{GetType().AssemblyQualifiedName}#{FilterParsing.createFilterSelectionString(filterSelection)}#{threshold.ToString("F6", CultureInfo.InvariantCulture)}";
        }

        public static FilterByScaledReflectance<a> CreateFromString(string str)
        {
            // Parses '#<selection>#<number>' into a (selection, threshold) tuple, and the
            // converter below builds the filter from that tuple.
            var parser = Primitives.op_DotGreaterGreaterDot(
                Primitives.op_DotGreaterGreater(
                    Primitives.op_GreaterGreaterDot(CharParsers.skipString<Unit>("#"), FilterParsing.parseFilterSelection),
                    CharParsers.skipString<Unit>("#")),
                CharParsers.pfloat<Unit>());

            return FilterParsing.parseFilter(parser, str, FSharpFunc<Tuple<FilterSelection, double>, FilterByScaledReflectance<a>>.FromConverter(result => new FilterByScaledReflectance<a>(result.Item1, result.Item2)));
        }

        string IPointFilter.FilterName => FilterName;

        string IPointFilter.FilterState => FilterState;

        /// <summary>
        /// Interface members forward to the public members of the same name.
        /// </summary>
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
