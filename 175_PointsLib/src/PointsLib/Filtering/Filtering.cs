/*
 * Builds point filters from text and supplies comparison and labelling helpers for filter
 * selections. CreateFromString parses text of the form '#', a word and the rest of the line. It
 * treats the word as a .NET type name and reflectively calls that type's public static
 * CreateFromString with the remainder. FilterParsing exposes the word and selection parsers from
 * FilterHelpers and maps a selection to its name. Filtering turns Above or Below into a curried
 * greater-than or less-than test and gives each selection a display label.
 */
using System;
using System.Reflection;
using Builders;
using FParsec;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Quotations;
using PointsLib.Utility;

namespace PointsLib.Filtering
{
    public static class Filters
    {
        public static IPointFilter<T> CreateFromString<T>(string data) where T : I3DCoordinate
        {
            // We use the identifer that precedes the string as a means of knowing what compile-time type
            // we require.
            FSharpFunc<CharStream<Unit>, Reply<Tuple<string, string>>> parser =
                Primitives.op_DotGreaterGreaterDot<string, Unit, string>(
                    Primitives.op_GreaterGreaterDot<string, Unit, string>(
                        CharParsers.pstring<Unit>("#"), FilterParsing.charSnippet),
                    CharParsers.restOfLine<Unit>(true));

            // The parser discards the '#' (>>.) and pairs the word from charSnippet with the rest
            // of the line (.>>.), and restOfLine(true) also consumes the line break. Running it
            // yields either Success carrying (typeName, remainder) or a failure result.
            CharParsers.ParserResult<Tuple<string, string>, Unit> parsed =
                CharParsers.run<Tuple<string, string>>(parser, data);

            if (parsed is CharParsers.ParserResult<Tuple<string, string>, Unit>.Success success)
            {
                Tuple<string, string> result = success.Item1;
                // Type.GetType needs a name it can resolve, which for types outside this assembly
                // and the core library means an assembly-qualified name.
                Type filterType = Type.GetType(result.Item1);
                // The named type must declare a public static CreateFromString that takes a single
                // string; null is passed as the instance to Invoke because the method is static.
                MethodInfo factory = filterType.GetMethod("CreateFromString", BindingFlags.Static | BindingFlags.Public);
                // The cast means the type named in the string must build a filter for the same T
                // the caller asked for, otherwise InvalidCastException is thrown.
                return (IPointFilter<T>)factory.Invoke(null, new object[] { result.Item2 });
            }

            // Reached on any parse failure; the raised argument exception reports the data
            // parameter by name.
            return ReflectionUtils.raiseReflectiveArgumentException<IPointFilter<T>>(
                FSharpExpr.ValueWithName<string>(data, "data"),
                "Supplied string could not be parsed into a valid filter.");
        }
    }

    internal static partial class FilterParsing
    {
        internal static FSharpFunc<CharStream<Unit>, Reply<string>> charSnippet
        {
            get { return FilterHelpers.WordParser; }
        }

        internal static FSharpFunc<CharStream<Unit>, Reply<FilterSelection>> parseFilterSelection
        {
            get { return FilterHelpers.FilterSelectionParser; }
        }

        /// <summary>
        /// Below and StandardDev get their own names, and every other tag, Above included, falls to
        /// the default and returns "Above".
        /// </summary>
        internal static string createFilterSelectionString(FilterSelection selection)
        {
            switch (selection.Tag)
            {
                case FilterSelection.Tags.Below:
                    return "Below";
                case FilterSelection.Tags.StandardDev:
                    return "StandardDev";
                default:
                    return "Above";
            }
        }

        internal sealed class NotHashCharPredicate : FSharpFunc<char, bool>
        {
            internal static readonly NotHashCharPredicate Instance = new NotHashCharPredicate();

            public override bool Invoke(char c)
            {
                return c != '#';
            }
        }
    }

    public static class Filtering
    {
        /// <summary>
        /// Returns a curried test in which f x y compares x against y. With Above, f 5 3 is true
        /// because 5 &gt; 3; with Below, the same call is false. Any other tag, StandardDev
        /// included, throws MatchFailureException.
        /// </summary>
        public static FSharpFunc<T, FSharpFunc<T, bool>> filterOperator<T>(FilterSelection selection)
        {
            switch (selection.Tag)
            {
                case FilterSelection.Tags.Above:
                    return GreaterThanOperator<T>.Instance;
                case FilterSelection.Tags.Below:
                    return LessThanOperator<T>.Instance;
                default:
                    throw new MatchFailureException(
                        "C:\\dev\\connect-deps\\dev\\submodules\\connect-modules\\Source\\vision-camera-calibrator\\FSharpLibraries\\PointsFSharp\\Filtering.fs",
                        21, 8);
            }
        }

        /// <summary>
        /// Below and the default case (which covers Above) use the localised threshold texts, while
        /// StandardDev gets an empty label.
        /// </summary>
        public static string filterSelectionDisplayString(FilterSelection selection)
        {
            switch (selection.Tag)
            {
                case FilterSelection.Tags.Below:
                    return global::LocalisationLib.Filtering.THRESHOLD_LESS_THAN;
                case FilterSelection.Tags.StandardDev:
                    return "";
                default:
                    return global::LocalisationLib.Filtering.THRESHOLD_GREATER_THAN;
            }
        }

        /// <summary>
        /// Derives from the optimised two-argument closure, so a caller that supplies both
        /// arguments at once invokes it without building an intermediate closure. The comparison
        /// uses F# generic comparison of T.
        /// </summary>
        internal sealed class GreaterThanOperator<T> : OptimizedClosures.FSharpFunc<T, T, bool>
        {
            internal static readonly GreaterThanOperator<T> Instance = new GreaterThanOperator<T>();

            public override bool Invoke(T x, T y)
            {
                return LanguagePrimitives.HashCompare.GenericGreaterThanIntrinsic<T>(x, y);
            }
        }

        internal sealed class LessThanOperator<T> : OptimizedClosures.FSharpFunc<T, T, bool>
        {
            internal static readonly LessThanOperator<T> Instance = new LessThanOperator<T>();

            public override bool Invoke(T x, T y)
            {
                return LanguagePrimitives.HashCompare.GenericLessThanIntrinsic<T>(x, y);
            }
        }
    }
}
