/*
 * Supplies F# function objects for least-squares fitting: a two-element basis list, a polynomial
 * fitter over number-keyed data, and converters for dated data. Dated values become (seconds since
 * a reference date, value) pairs, and TimeSeriesFunction turns a query date into seconds the same
 * way before calling a function on doubles. Both must use the same reference date for a fit made
 * on converted data to be evaluated correctly at dates.
 */
using System;
using System.Collections.Generic;
using MathsLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Adapters {
    // Basis functions and helpers for fitting data keyed by number or by time
    internal static class FitFunctionRegistry {
        /// <summary>
        /// Holds the constant-one function followed by the identity, so a linear fit over it has
        /// the form a·1 + b·x.
        /// </summary>
        internal static readonly FSharpList<FSharpFunc<double, double>> FitFunctions;

        internal static int Index;

        static FitFunctionRegistry() {
            FitFunctions = FSharpList<FSharpFunc<double, double>>.Cons(
                LinearLeastSquaresFunctions.ConstantOneFunction.Instance,
                FSharpList<FSharpFunc<double, double>>.Cons(
                    LinearLeastSquaresFunctions.IdentityFunction.Instance,
                    FSharpList<FSharpFunc<double, double>>.Empty));
        }

        // Evaluates a polynomial fit of the given order to the data
        internal sealed class PolynomialFitter {
            public IDictionary<double, double> data;
            public int polyOrder;

            public PolynomialFitter(IDictionary<double, double> data, int polyOrder) {
                this.data = data;
                this.polyOrder = polyOrder;
            }

            /// <summary>
            /// The fit is computed again from the data on each call; nothing is kept between calls.
            /// </summary>
            internal double Invoke(double x) {
                return LinearLeastSquaresFunctions.fitBy(LinearLeastSquaresFunctions.FitType.NewPolynomial(polyOrder), data).Invoke(x);
            }
        }

        /// <summary>
        /// Single shared instance that projects a dated pair to its date.
        /// </summary>
        internal sealed class KeyDateSelector : FSharpFunc<KeyValuePair<DateTime, double>, DateTime> {
            internal KeyDateSelector() {
            }

            public override DateTime Invoke(KeyValuePair<DateTime, double> kvp) {
                return kvp.Key;
            }

            internal static readonly KeyDateSelector Instance = new KeyDateSelector();
        }

        // Converts a dated value into the seconds elapsed since the first date and the value
        internal sealed class ElapsedSecondsConverter : FSharpFunc<KeyValuePair<DateTime, double>, Tuple<double, double>> {
            public DateTime first;

            internal ElapsedSecondsConverter(DateTime first) {
                this.first = first;
            }

            /// <summary>
            /// Dates before the reference give negative seconds; for example, with first at
            /// 00:00:00, a key of 00:01:30 yields (90.0, value).
            /// </summary>
            public override Tuple<double, double> Invoke(KeyValuePair<DateTime, double> dt) {
                TimeSpan elapsed = dt.Key - first;
                return new Tuple<double, double>(elapsed.TotalSeconds, dt.Value);
            }
        }

        internal sealed class ForwardingFunction : FSharpFunc<double, double> {
            /// <summary>
            /// Public and mutable, so replacing it after construction changes what later calls to
            /// Invoke evaluate.
            /// </summary>
            public FSharpFunc<double, double> InnerFunction;

            internal ForwardingFunction(FSharpFunc<double, double> innerFunction) {
                this.InnerFunction = innerFunction;
            }

            public override double Invoke(double x) {
                return InnerFunction.Invoke(x);
            }
        }

        // Take a function value, apply it to a timespan in seconds and get the answer
        internal sealed class TimeSeriesFunction {
            public DateTime first;
            public FSharpFunc<double, double> floatFunc;

            public TimeSeriesFunction(DateTime first, FSharpFunc<double, double> floatFunc) {
                this.first = first;
                this.floatFunc = floatFunc;
            }

            internal double Invoke(DateTime dateTime) {
                FSharpFunc<double, double> func = floatFunc;
                TimeSpan elapsed = dateTime - first;
                return func.Invoke(elapsed.TotalSeconds);
            }
        }
    }
}
