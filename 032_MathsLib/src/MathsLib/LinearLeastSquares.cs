/*
 * Fits a least-squares polynomial of the given order and returns it as a callable function. Double
 * keys are passed straight to the fitter. DateTime keys are first sorted, and each pair is mapped
 * through ElapsedSecondsConverter relative to the earliest key. The fitted function is then
 * wrapped so that callers pass DateTime values again.
 */
using System;
using System.Collections.Generic;
using Adapters;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public static class LinearLeastSquares
    {
        public static Func<double, double> FitByPolynomial(IDictionary<double, double> data, int polyOrder)
        {
            return new Func<double, double>(new FitFunctionRegistry.PolynomialFitter(data, polyOrder).Invoke);
        }

        public static Func<DateTime, double> FitByPolynomial(IDictionary<DateTime, double> data, int polyOrder)
        {
            // Sorting by key puts the earliest timestamp first, so it serves as the origin. An
            // empty dictionary makes SeqModule.Head throw.
            var sorted = SeqModule.SortBy(FuncConvert.FromFunc<KeyValuePair<DateTime, double>, DateTime>(kvp => kvp.Key), data);
            //assume dict not empty
            var min = SeqModule.Head(sorted).Key;
            var points = MapModule.OfSeq(SeqModule.Map<KeyValuePair<DateTime, double>, Tuple<double, double>>(new FitFunctionRegistry.ElapsedSecondsConverter(min), sorted));
            // The points are turned into an F# map and fitted with a polynomial of order
            // polyOrder.
            var fit = LinearLeastSquaresFunctions.fitBy(LinearLeastSquaresFunctions.FitType.NewPolynomial(polyOrder), points);
            var forwarded = new FitFunctionRegistry.ForwardingFunction(fit);
            // TimeSeriesFunction holds the same origin min, so inputs are measured from the same
            // point as the data.
            return new Func<DateTime, double>(new FitFunctionRegistry.TimeSeriesFunction(min, forwarded).Invoke);
        }
    }
}
