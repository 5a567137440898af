/*
 * Provides the small function objects that the point filters and their label text are built from:
 * per-point predicates, filter factories, text formatters and two FParsec parsers. The predicates
 * take a point and return true when it passes, comparing range, reflectance, scaled reflectance or
 * deviation against the owning filter's threshold, or checking its echo against a set. The
 * factories take a (FilterSelection, threshold) pair or a list of ints and construct the matching
 * filter. The formatter classes take their strings one at a time, each applied string giving the
 * next function, and end in a function from a number to text. The parsers read a run of characters
 * and a selection keyword.
 */
using FParsec;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using PointsLib;
using PointsLib.Filtering;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Builders
{
    /// <summary>
    /// Holds only nested function types, two parser values, a tally field and a normalizing helper;
    /// nothing here keeps per-call state beyond the fields each function object carries.
    /// </summary>
    internal static class FilterHelpers
    {
        /// <summary>
        /// Passes a point whose R is strictly greater than the owning range filter's threshold; a
        /// point exactly at the threshold fails, and a NaN R always fails because the comparison is
        /// false.
        /// </summary>
        [Serializable]
        internal sealed class RangeAboveFilter<T> : FSharpFunc<T, bool> where T : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// Owning filter whose threshold is read on every call rather than copied when this
            /// object is made.
            /// </summary>
            public PointsLib.Filtering.FilterByRange<T> @this;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: threshold 5.0, R 5.0 gives false; R 5.01 gives true.
                return pt2.R > this.@this.threshold;
            }
        }

        /// <summary>
        /// Passes a point whose R is strictly less than the owning range filter's threshold, so the
        /// threshold value itself and NaN both fail.
        /// </summary>
        [Serializable]
        internal sealed class RangeBelowFilter<T> : FSharpFunc<T, bool> where T : PointsLib.I3DCoordinate
        {
            public PointsLib.Filtering.FilterByRange<T> @this;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: threshold 5.0, R 4.99 gives true; R 5.0 gives false.
                return pt2.R < this.@this.threshold;
            }
        }

        /// <summary>
        /// Passes a point whose R lies strictly inside Mean ± StdDev × threshold, where the
        /// threshold counts standard deviations.
        /// </summary>
        [Serializable]
        internal sealed class RangeBandFilter<T> : FSharpFunc<T, bool> where T : PointsLib.I3DCoordinate
        {
            public PointsLib.Filtering.FilterByRange<T> @this;

            /// <summary>
            /// Centre of the band; this class only reads it, so whoever creates the object must set
            /// it first.
            /// </summary>
            public double Mean;

            /// <summary>
            /// Width of one standard deviation; with StdDev 0 the band is empty, since no R can be
            /// both above and below Mean.
            /// </summary>
            public double StdDev;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Lower bound first: a point at or below Mean − StdDev × threshold is rejected
                // without checking the upper bound. Example: Mean 10, StdDev 2, threshold 1.5
                // gives a lower bound of 7, so R 7 fails here.
                if (!(pt2.R > this.Mean - this.StdDev * this.@this.threshold))
                {
                    return false;
                }
                pt2 = pt;
                // Upper bound, also strict: with the same numbers the bound is 13, so R 12.9
                // passes and R 13 fails. A negative threshold puts the lower bound above the
                // upper, so every point fails.
                return pt2.R < this.Mean + this.StdDev * this.@this.threshold;
            }
        }

        /// <summary>
        /// Passes a number straight to the wrapped number-to-text function and returns its result
        /// unchanged; it adds no formatting of its own.
        /// </summary>
        [Serializable]
        internal sealed class ValueFormatter : FSharpFunc<double, string>
        {
            /// <summary>
            /// Wrapped formatter; the wrapper shares it rather than copying it.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal ValueFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Any exception from the wrapped function reaches the caller unchanged.
            /// </summary>
            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a label string, gets a number formatter from the wrapped factory for it, and
        /// returns that formatter wrapped in a ValueFormatter.
        /// </summary>
        [Serializable]
        internal sealed class LabelFormatterFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal LabelFormatterFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// The wrapped factory runs once for each label passed here; the returned function can
            /// then be applied to any number of values.
            /// </summary>
            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new ValueFormatter(formatter);
            }
        }

        /// <summary>
        /// Same pass-through as ValueFormatter; it is what SecondLabelFormatterFactory returns.
        /// </summary>
        [Serializable]
        internal sealed class TertiaryValueFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal TertiaryValueFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Second step of the two-label chain built by NestedLabelFactory: takes the second label
        /// and returns a TertiaryValueFormatter around the resulting number formatter.
        /// </summary>
        [Serializable]
        internal sealed class SecondLabelFormatterFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal SecondLabelFormatterFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new TertiaryValueFormatter(formatter);
            }
        }

        /// <summary>
        /// First step of a three-argument chain string → string → double → text: applying the first
        /// label gives a SecondLabelFormatterFactory, applying the second gives a number formatter.
        /// </summary>
        [Serializable]
        internal sealed class NestedLabelFormatterFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> Inner;

            [DebuggerNonUserCode]
            internal NestedLabelFormatterFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Only the first label is given to the wrapped function here; the second label is
            /// given later, when the returned factory is invoked.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<double, string>> Invoke(string text)
            {
                var func = this.Inner.Invoke(text);
                return new SecondLabelFormatterFactory(func);
            }
        }

        /// <summary>
        /// Builds a FilterByRange from a (selection, threshold) pair so that a parser can map its
        /// tuple result straight to a filter.
        /// </summary>
        [Serializable]
        internal sealed class RangeFilterFactory<T> : FSharpFunc<Tuple<FilterSelection, double>, PointsLib.Filtering.FilterByRange<T>> where T : PointsLib.I3DCoordinate
        {
            /// <summary>
            /// One shared instance is enough because the factory has no fields.
            /// </summary>
            internal static readonly RangeFilterFactory<T> Instance = new RangeFilterFactory<T>();

            [DebuggerNonUserCode]
            internal RangeFilterFactory()
            {
            }

            /// <summary>
            /// A null tuple throws NullReferenceException when Item1 is read.
            /// </summary>
            public override PointsLib.Filtering.FilterByRange<T> Invoke(Tuple<FilterSelection, double> selectionAndThreshold)
            {
                FilterSelection selection = selectionAndThreshold.Item1;
                double threshold = selectionAndThreshold.Item2;
                // The constructor takes threshold first and selection second, the opposite of the
                // tuple order.
                return new PointsLib.Filtering.FilterByRange<T>(threshold, selection);
            }
        }

        /// <summary>
        /// Passes a laser point whose Reflectance is strictly greater than the owning reflectance
        /// filter's threshold, which is read on each call.
        /// </summary>
        [Serializable]
        internal sealed class ReflectanceAboveFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByReflectance<T> @this;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: threshold 0.3, Reflectance 0.3 gives false, Reflectance 0.31 gives
                // true.
                return pt2.Reflectance > this.@this.threshold;
            }
        }

        /// <summary>
        /// Passes a laser point whose Reflectance is strictly below the owning filter's threshold;
        /// equal values and NaN fail.
        /// </summary>
        [Serializable]
        internal sealed class ReflectanceBelowFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByReflectance<T> @this;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                return pt2.Reflectance < this.@this.threshold;
            }
        }

        /// <summary>
        /// Passes a point whose Reflectance lies strictly inside Mean ± StdDev × threshold; Mean
        /// and StdDev must be set by the creator.
        /// </summary>
        [Serializable]
        internal sealed class ReflectanceBandFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByReflectance<T> @this;

            public double Mean;

            public double StdDev;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: Mean 40, StdDev 5, threshold 2 gives the open band (30, 50);
                // Reflectance 30 is rejected at this check.
                if (!(pt2.Reflectance > this.Mean - this.StdDev * this.@this.threshold))
                {
                    return false;
                }
                pt2 = pt;
                return pt2.Reflectance < this.Mean + this.StdDev * this.@this.threshold;
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by SecondLabelFormatterFactoryAlt.
        /// </summary>
        [Serializable]
        internal sealed class SecondValueFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal SecondValueFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a label, gets the wrapped factory's number formatter for it, and wraps that in a
        /// SecondValueFormatter.
        /// </summary>
        [Serializable]
        internal sealed class SecondLabelFormatterFactoryAlt : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal SecondLabelFormatterFactoryAlt(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new SecondValueFormatter(formatter);
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by ScaledLabelFormatterFactory.
        /// </summary>
        [Serializable]
        internal sealed class ScaledValueFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal ScaledValueFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a label, gets the wrapped factory's number formatter for it, and wraps that in a
        /// ScaledValueFormatter.
        /// </summary>
        [Serializable]
        internal sealed class ScaledLabelFormatterFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal ScaledLabelFormatterFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new ScaledValueFormatter(formatter);
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by ScaledSecondLabelFactory.
        /// </summary>
        [Serializable]
        internal sealed class ScaledTertiaryFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal ScaledTertiaryFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Second step of the chain started by ScaledNestedLabelFactory; the second label yields a
        /// ScaledTertiaryFormatter.
        /// </summary>
        [Serializable]
        internal sealed class ScaledSecondLabelFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal ScaledSecondLabelFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new ScaledTertiaryFormatter(formatter);
            }
        }

        /// <summary>
        /// First step of a string → string → double → text chain; applying the first label returns
        /// a ScaledSecondLabelFactory that waits for the second.
        /// </summary>
        [Serializable]
        internal sealed class ScaledNestedLabelFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> Inner;

            [DebuggerNonUserCode]
            internal ScaledNestedLabelFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<double, string>> Invoke(string text)
            {
                var func = this.Inner.Invoke(text);
                return new ScaledSecondLabelFactory(func);
            }
        }

        /// <summary>
        /// Builds a FilterByReflectance from a (selection, threshold) pair; stateless, so a single
        /// shared instance is used.
        /// </summary>
        [Serializable]
        internal sealed class ReflectanceRangeFactory<T> : FSharpFunc<Tuple<FilterSelection, double>, PointsLib.Filtering.FilterByReflectance<T>> where T : PointsLib.ILaserPoint
        {
            internal static readonly ReflectanceRangeFactory<T> Instance = new ReflectanceRangeFactory<T>();

            [DebuggerNonUserCode]
            internal ReflectanceRangeFactory()
            {
            }

            /// <summary>
            /// The tuple is split here and passed to the constructor in (threshold, selection)
            /// order.
            /// </summary>
            public override PointsLib.Filtering.FilterByReflectance<T> Invoke(Tuple<FilterSelection, double> selectionAndThreshold)
            {
                FilterSelection selection = selectionAndThreshold.Item1;
                double threshold = selectionAndThreshold.Item2;
                return new PointsLib.Filtering.FilterByReflectance<T>(threshold, selection);
            }
        }

        /// <summary>
        /// Rescales Reflectance as (Reflectance − min) / diff before comparing it with the owning
        /// filter's threshold and passes values strictly above it.
        /// </summary>
        [Serializable]
        internal sealed class ScaledAboveFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByScaledReflectance<T> @this;

            /// <summary>
            /// Offset subtracted from each Reflectance; the creator sets it, and this class never
            /// checks it against the data.
            /// </summary>
            public double min;

            /// <summary>
            /// Divisor of the scaling; if it is 0, a point at min gives 0/0 = NaN and fails, and
            /// other points give ±infinity.
            /// </summary>
            public double diff;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: min 20, diff 80, Reflectance 60 gives 40 / 80 = 0.5; with threshold 0.4
                // the point passes, with 0.5 it does not.
                return (pt2.Reflectance - this.min) / this.diff > this.@this.threshold;
            }
        }

        /// <summary>
        /// Same scaling as ScaledAboveFilter but keeps points whose scaled value is strictly below
        /// the threshold.
        /// </summary>
        [Serializable]
        internal sealed class ScaledBelowFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByScaledReflectance<T> @this;

            public double min;

            public double diff;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: min 20, diff 80, Reflectance 30 gives 0.125, which passes for threshold
                // 0.2.
                return (pt2.Reflectance - this.min) / this.diff < this.@this.threshold;
            }
        }

        /// <summary>
        /// Band test on the unscaled Reflectance: unlike the two filters above, it applies neither
        /// min nor diff, and compares against Mean ± StdDev × threshold.
        /// </summary>
        [Serializable]
        internal sealed class ScaledBandFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByScaledReflectance<T> @this;

            public double Mean;

            public double StdDev;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Strict lower bound; a point on the edge or with NaN Reflectance fails without
                // reaching the upper check.
                if (!(pt2.Reflectance > this.Mean - this.StdDev * this.@this.threshold))
                {
                    return false;
                }
                pt2 = pt;
                return pt2.Reflectance < this.Mean + this.StdDev * this.@this.threshold;
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by ThresholdLabelFactory.
        /// </summary>
        [Serializable]
        internal sealed class ThresholdValueFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal ThresholdValueFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a label, gets the wrapped factory's number formatter for it, and wraps that in a
        /// ThresholdValueFormatter.
        /// </summary>
        [Serializable]
        internal sealed class ThresholdLabelFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal ThresholdLabelFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new ThresholdValueFormatter(formatter);
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by ThresholdSecondLabelFactory.
        /// </summary>
        [Serializable]
        internal sealed class ThresholdSecondFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal ThresholdSecondFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a label, gets the wrapped factory's number formatter for it, and wraps that in a
        /// ThresholdSecondFormatter.
        /// </summary>
        [Serializable]
        internal sealed class ThresholdSecondLabelFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal ThresholdSecondLabelFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new ThresholdSecondFormatter(formatter);
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by ThresholdSecondaryLabelFactory.
        /// </summary>
        [Serializable]
        internal sealed class ThresholdTertiaryFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal ThresholdTertiaryFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Second step of the chain from ThresholdNestedLabelFactory; the second label yields a
        /// ThresholdTertiaryFormatter.
        /// </summary>
        [Serializable]
        internal sealed class ThresholdSecondaryLabelFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal ThresholdSecondaryLabelFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new ThresholdTertiaryFormatter(formatter);
            }
        }

        /// <summary>
        /// First step of a string → string → double → text chain; the first label returns a
        /// ThresholdSecondaryLabelFactory waiting for the second.
        /// </summary>
        [Serializable]
        internal sealed class ThresholdNestedLabelFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> Inner;

            [DebuggerNonUserCode]
            internal ThresholdNestedLabelFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<double, string>> Invoke(string text)
            {
                var func = this.Inner.Invoke(text);
                return new ThresholdSecondaryLabelFactory(func);
            }
        }

        /// <summary>
        /// Builds a FilterByScaledReflectance from a (selection, threshold) pair; stateless, so one
        /// shared instance serves every caller for a given T.
        /// </summary>
        [Serializable]
        internal sealed class ScaledRangeFilterFactory<T> : FSharpFunc<Tuple<FilterSelection, double>, PointsLib.Filtering.FilterByScaledReflectance<T>> where T : PointsLib.ILaserPoint
        {
            internal static readonly ScaledRangeFilterFactory<T> Instance = new ScaledRangeFilterFactory<T>();

            [DebuggerNonUserCode]
            internal ScaledRangeFilterFactory()
            {
            }

            /// <summary>
            /// Reads the selection and threshold out of the tuple, then passes threshold first to
            /// the constructor.
            /// </summary>
            public override PointsLib.Filtering.FilterByScaledReflectance<T> Invoke(Tuple<FilterSelection, double> selectionAndThreshold)
            {
                FilterSelection selection = selectionAndThreshold.Item1;
                double threshold = selectionAndThreshold.Item2;
                return new PointsLib.Filtering.FilterByScaledReflectance<T>(threshold, selection);
            }
        }

        /// <summary>
        /// Passes a laser point whose Echo is a member of the owning echo filter's set.
        /// </summary>
        [Serializable]
        internal sealed class EchoFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByEcho<T> @this;

            public override bool Invoke(T pt)
            {
                // The set is read from the filter on every call, so this object holds no copy of
                // it.
                FSharpSet<PointsLib.LaserEcho> echoSet = this.@this.echoSet;
                T pt2 = pt;
                // Set membership uses the set's ordering of LaserEcho values; an empty set rejects
                // every point.
                return SetModule.Contains<PointsLib.LaserEcho>(pt2.Echo, echoSet);
            }
        }

        /// <summary>
        /// Turns an echo into its name from LaserEchoData followed by the platform newline, so that
        /// concatenating several results lists one name per line.
        /// </summary>
        [Serializable]
        internal sealed class EchoNameLine : FSharpFunc<LaserEcho, string>
        {
            internal static readonly EchoNameLine Instance = new EchoNameLine();

            [DebuggerNonUserCode]
            internal EchoNameLine()
            {
            }

            public override string Invoke(LaserEcho ech)
            {
                // Environment.NewLine is "\r\n" on Windows and "\n" elsewhere, so the joined text
                // differs by platform.
                return LaserEchoData.GetLaserEchoName(ech) + Environment.NewLine;
            }
        }

        /// <summary>
        /// Passes an int straight to the wrapped int-to-text function and returns its result.
        /// </summary>
        [Serializable]
        internal sealed class IntFormatter : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> Inner;

            [DebuggerNonUserCode]
            internal IntFormatter(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Formats an echo by its numeric value: the echo is cast to int and given to the wrapped
        /// int formatter.
        /// </summary>
        [Serializable]
        internal sealed class EchoIndexFormatter : FSharpFunc<LaserEcho, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> func2;

            [DebuggerNonUserCode]
            internal EchoIndexFormatter(FSharpFunc<int, string> func2)
            {
                this.func2 = func2;
            }

            public override string Invoke(LaserEcho x)
            {
                // The cast keeps the underlying number, so an echo value with no name still
                // formats as its number.
                return this.func2.Invoke((int)x);
            }
        }

        /// <summary>
        /// Passes a string straight to the wrapped string-to-string function.
        /// </summary>
        [Serializable]
        internal sealed class StringFormatter : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFormatter(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string text)
            {
                return this.Inner.Invoke(text);
            }
        }

        /// <summary>
        /// Takes a first string, gets a string-to-string function for it from the wrapped factory,
        /// and wraps that in a StringFormatter.
        /// </summary>
        [Serializable]
        internal sealed class StringLabelFactory : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringLabelFactory(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string text)
            {
                FSharpFunc<string, string> formatter = this.Inner.Invoke(text);
                return new StringFormatter(formatter);
            }
        }

        /// <summary>
        /// Builds a FilterByEcho from a list of ints by viewing each one as a LaserEcho; stateless,
        /// so shared as a single instance.
        /// </summary>
        [Serializable]
        internal sealed class EchoFilterFactory<T> : FSharpFunc<FSharpList<int>, PointsLib.Filtering.FilterByEcho<T>> where T : PointsLib.ILaserPoint
        {
            internal static readonly EchoFilterFactory<T> Instance = new EchoFilterFactory<T>();

            [DebuggerNonUserCode]
            internal EchoFilterFactory()
            {
            }

            public override PointsLib.Filtering.FilterByEcho<T> Invoke(FSharpList<int> x)
            {
                // Seq.cast converts lazily, so an int that cannot be unboxed as LaserEcho throws
                // only when the sequence is enumerated, not here.
                return new PointsLib.Filtering.FilterByEcho<T>(SeqModule.Cast<LaserEcho>(x));
            }
        }

        /// <summary>
        /// Passes a laser point whose Deviation is strictly greater than the owning deviation
        /// filter's threshold.
        /// </summary>
        [Serializable]
        internal sealed class DeviationAboveFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByDeviation<T> @this;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: threshold 12, Deviation 12 gives false, Deviation 13 gives true; NaN
                // gives false.
                return pt2.Deviation > this.@this.threshold;
            }
        }

        /// <summary>
        /// Passes a laser point whose Deviation is strictly below the owning filter's threshold.
        /// </summary>
        [Serializable]
        internal sealed class DeviationBelowFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByDeviation<T> @this;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                return pt2.Deviation < this.@this.threshold;
            }
        }

        /// <summary>
        /// Passes a point whose Deviation lies strictly inside Mean ± StdDev × threshold; Mean and
        /// StdDev come from the creator.
        /// </summary>
        [Serializable]
        internal sealed class DeviationBandFilter<T> : FSharpFunc<T, bool> where T : PointsLib.ILaserPoint
        {
            public PointsLib.Filtering.FilterByDeviation<T> @this;

            public double Mean;

            public double StdDev;

            public override bool Invoke(T pt)
            {
                T pt2 = pt;
                // Example: Mean 8, StdDev 3, threshold 1 gives the open band (5, 11); Deviation 5
                // fails here and 10 goes on to the upper check.
                if (!(pt2.Deviation > this.Mean - this.StdDev * this.@this.threshold))
                {
                    return false;
                }
                pt2 = pt;
                return pt2.Deviation < this.Mean + this.StdDev * this.@this.threshold;
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by DeviationLabelFactory.
        /// </summary>
        [Serializable]
        internal sealed class DeviationValueFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal DeviationValueFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a label, gets the wrapped factory's number formatter for it, and wraps that in a
        /// DeviationValueFormatter.
        /// </summary>
        [Serializable]
        internal sealed class DeviationLabelFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal DeviationLabelFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new DeviationValueFormatter(formatter);
            }
        }

        /// <summary>
        /// Pass-through number formatter returned by DeviationSecondLabelFactory.
        /// </summary>
        [Serializable]
        internal sealed class DeviationTertiaryFormatter : FSharpFunc<double, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<double, string> Inner;

            [DebuggerNonUserCode]
            internal DeviationTertiaryFormatter(FSharpFunc<double, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(double value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Second step of the chain from DeviationNestedLabelFactory; the second label yields a
        /// DeviationTertiaryFormatter.
        /// </summary>
        [Serializable]
        internal sealed class DeviationSecondLabelFactory : FSharpFunc<string, FSharpFunc<double, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<double, string>> Inner;

            [DebuggerNonUserCode]
            internal DeviationSecondLabelFactory(FSharpFunc<string, FSharpFunc<double, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<double, string> Invoke(string text)
            {
                FSharpFunc<double, string> formatter = this.Inner.Invoke(text);
                return new DeviationTertiaryFormatter(formatter);
            }
        }

        /// <summary>
        /// First step of a string → string → double → text chain; the first label returns a
        /// DeviationSecondLabelFactory waiting for the second.
        /// </summary>
        [Serializable]
        internal sealed class DeviationNestedLabelFactory : FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> Inner;

            [DebuggerNonUserCode]
            internal DeviationNestedLabelFactory(FSharpFunc<string, FSharpFunc<string, FSharpFunc<double, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<double, string>> Invoke(string text)
            {
                var func = this.Inner.Invoke(text);
                return new DeviationSecondLabelFactory(func);
            }
        }

        /// <summary>
        /// Builds a FilterByDeviation from a (selection, threshold) pair; shared as one instance
        /// since it has no fields.
        /// </summary>
        [Serializable]
        internal sealed class DeviationFilterFactory<T> : FSharpFunc<Tuple<FilterSelection, double>, PointsLib.Filtering.FilterByDeviation<T>> where T : PointsLib.ILaserPoint
        {
            internal static readonly DeviationFilterFactory<T> Instance = new DeviationFilterFactory<T>();

            [DebuggerNonUserCode]
            internal DeviationFilterFactory()
            {
            }

            public override PointsLib.Filtering.FilterByDeviation<T> Invoke(Tuple<FilterSelection, double> selectionAndThreshold)
            {
                FilterSelection selection = selectionAndThreshold.Item1;
                double threshold = selectionAndThreshold.Item2;
                // Threshold goes first to the constructor even though it is second in the tuple.
                return new PointsLib.Filtering.FilterByDeviation<T>(threshold, selection);
            }
        }

        /// <summary>
        /// Reads one or more characters that satisfy the predicate and returns them as a string; it
        /// fails if the first character does not match and stops at the first one that does not.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<FParsec.CharStream<Microsoft.FSharp.Core.Unit>, FParsec.Reply<string>> WordParser = FParsec.CharParsers.many1Satisfy<Microsoft.FSharp.Core.Unit>(PointsLib.Filtering.FilterParsing.NotHashCharPredicate.Instance);

        /// <summary>
        /// Tries "Above", then "Below", then "StandardDev", returning the matching FilterSelection.
        /// Matching is case-sensitive and checks no word boundary, so "Abovex" yields Above and
        /// leaves "x" unread. Because pstring fails without consuming input, each alternative can
        /// be tried after the one before it fails.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly FSharpFunc<FParsec.CharStream<Microsoft.FSharp.Core.Unit>, FParsec.Reply<PointsLib.Filtering.FilterSelection>> FilterSelectionParser = FParsec.Primitives.op_LessBarGreater(FParsec.Primitives.op_LessBarGreater(FParsec.Primitives.op_GreaterGreaterPercent(FParsec.CharParsers.pstring<Microsoft.FSharp.Core.Unit>("Above"), PointsLib.Filtering.FilterSelection.Above), FParsec.Primitives.op_GreaterGreaterPercent(FParsec.CharParsers.pstring<Microsoft.FSharp.Core.Unit>("Below"), PointsLib.Filtering.FilterSelection.Below)), FParsec.Primitives.op_GreaterGreaterPercent(FParsec.CharParsers.pstring<Microsoft.FSharp.Core.Unit>("StandardDev"), PointsLib.Filtering.FilterSelection.StandardDeviation));

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int SelectionTally;

        /// <summary>
        /// Returns (Reflectance + min) / diff for one point. Example: min 20, diff 80, Reflectance
        /// 60 gives 80 / 80 = 1.0; diff 0 gives infinity, or NaN when the sum is 0.
        /// </summary>
        internal static double NormalizeReflectance<T>(double min, double diff, T pt) where T : PointsLib.ILaserPoint
        {
            T pt2 = pt;
            return (pt2.Reflectance + min) / diff;
        }
    }
}
