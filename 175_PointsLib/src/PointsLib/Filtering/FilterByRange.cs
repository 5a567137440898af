/*
 * Holds a selection mode and threshold for a range filter over 3D-coordinate points. It turns them
 * into a display label and a '#'-separated serialised string, and CreateFromString builds a new
 * instance back from such a string.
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
    public partial class FilterByRange<a> : IPointFilter<a> where a : I3DCoordinate
    {
        /// <summary>
        /// Rounded to 4 decimals for display but 6 when serialised, e.g. 1.23456 shows as 1.2346
        /// and saves as 1.234560.
        /// </summary>
        internal double threshold;
        internal FilterSelection filterSelection;

        public string FilterName => LocalisationLib.Filtering.FILTER_BY_RANGE;

        public string FilterState
        {
            get
            {
                return $"{Filtering.filterSelectionDisplayString(filterSelection)} {threshold.ToString("F4", CultureInfo.InvariantCulture)}";
            }
        }

        public string SerialiseToString()
        {
            // Invariant culture keeps '.' as the decimal mark, so pfloat can read the number back
            // on any locale.
            return $"#{GetType().AssemblyQualifiedName}#{FilterParsing.createFilterSelectionString(filterSelection)}#{threshold.ToString("F6", CultureInfo.InvariantCulture)}";
        }

        public static FilterByRange<a> CreateFromString(string str)
        {
            // Skips '#', reads the selection, skips '#', then reads a float, keeping both as a
            // (selection, threshold) tuple.
            var parser = Primitives.op_DotGreaterGreaterDot(
                Primitives.op_DotGreaterGreater(
                    Primitives.op_GreaterGreaterDot(CharParsers.skipString<Unit>("#"), FilterParsing.parseFilterSelection),
                    CharParsers.skipString<Unit>("#")),
                CharParsers.pfloat<Unit>());

            return FilterParsing.parseFilter(parser, str, FSharpFunc<Tuple<FilterSelection, double>, FilterByRange<a>>.FromConverter(result => new FilterByRange<a>(result.Item1, result.Item2)));
        }

        string IPointFilter.FilterName => FilterName;

        string IPointFilter.FilterState => FilterState;

        /// <summary>
        /// Explicit interface members forward to the public ones.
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
