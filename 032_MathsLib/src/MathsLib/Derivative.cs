/*
 * Polynomials are F# lists of coefficients, where index n holds the coefficient of x^n. add merges
 * two lists of any lengths, and timesMonomialAndScalar shifts a list by prepending zeros and
 * scales it. times combines these: it builds one shifted, scaled copy of poly2 for each
 * coefficient of poly1, then folds the copies together with add, starting from an empty list.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PolynomialPair = System.Tuple<Microsoft.FSharp.Collections.FSharpList<double>, Microsoft.FSharp.Collections.FSharpList<double>>;

namespace MathsLib

{
    /// <summary>
    /// Derivatives and arithmetic of polynomials stored as coefficient lists.
    /// </summary>
    public static class Derivative
    {
        /// <summary>
        /// Example: [3, 2, 5] drops 3 to leave [2, 5], which becomes [2*1, 5*2] = [2, 10].
        /// </summary>
        static public FSharpList<double> ofPolynomial(FSharpList<double> polynomial)
        {
            // ListModule.Tail throws on an empty list, so the polynomial must hold at least one
            // coefficient. The constant term is dropped and each remaining coefficient at new
            // index n is multiplied by n + 1.
            return ListModule.MapIndexed(FuncConvert.FromFunc((int n, double x) => x * (n + 1)), ListModule.Tail(polynomial));
        }

        // a + b = [a0 + b0, a1 + b1, ..., an + bn]
        static public FSharpList<double> add(FSharpList<double> poly1, FSharpList<double> poly2)
        {
            // Unfold walks both lists in step and treats the shorter one as if padded with zeros,
            // so the result is as long as the longer input. For example, [1, 2] + [3] gives [4,
            // 2].
            return ListModule.Unfold(FuncConvert.FromFunc((PolynomialPair lists) =>
            {
                var a = lists.Item1;
                var b = lists.Item2;

                if (!a.IsEmpty && b.IsEmpty)
                {
                    return FSharpOption<Tuple<double, PolynomialPair>>.Some(Tuple.Create(a.Head, Tuple.Create(a.Tail, FSharpList<double>.Empty)));
                }
                if (!a.IsEmpty && !b.IsEmpty)
                {
                    return FSharpOption<Tuple<double, PolynomialPair>>.Some(Tuple.Create(a.Head + b.Head, Tuple.Create(a.Tail, b.Tail)));
                }
                if (!b.IsEmpty)
                {
                    return FSharpOption<Tuple<double, PolynomialPair>>.Some(Tuple.Create(b.Head, Tuple.Create(FSharpList<double>.Empty, b.Tail)));
                }
                // The unfold stops once both lists are empty, so two empty inputs give an empty
                // list.
                return FSharpOption<Tuple<double, PolynomialPair>>.None;
            }), Tuple.Create(poly1, poly2));
        }

        // -a = [-a0, -a1, ..., -an]
        static public FSharpList<double> minus(FSharpList<double> poly)
        {
            return ListModule.Map(FuncConvert.FromFunc((double n) => -n), poly);
        }

        // a * x^n = [0, 0, ..., a*x0, a*x1, ..., a*xn]
        static public FSharpList<double> timesMonomialAndScalar(int n, double a, FSharpList<double> poly)
        {
            if (n == 0)
            {
                return ListModule.Map(FuncConvert.FromFunc((double y) => a * y), poly);
            }
            if (n > 0)
            {
                // Each recursion prepends one zero, so n zeros come first. For example, n = 2, a =
                // 3 and [1, 1] give [0, 0, 3, 3].
                return FSharpList<double>.Cons(0.0, timesMonomialAndScalar(n - 1, a, poly));
            }
            throw new ArgumentException("n must be >= 0");
        }

        static public FSharpList<double> times(FSharpList<double> poly1, FSharpList<double> poly2)
        {
            // The coefficient a at index n becomes a function that multiplies a polynomial by
            // a*x^n.
            var partials = ListModule.MapIndexed(
                FuncConvert.FromFunc((int n, double a) =>
                    FuncConvert.FromFunc((FSharpList<double> poly) => timesMonomialAndScalar(n, a, poly))),
                poly1);
            var products = ListModule.Map(
                FuncConvert.FromFunc((FSharpFunc<FSharpList<double>, FSharpList<double>> func) => func.Invoke(poly2)),
                partials);
            // Example: [1, 1] * [1, 1] gives the partial products [1, 1] and [0, 1, 1], which sum
            // to [1, 2, 1]. An empty poly1 yields an empty list.
            return ListModule.Fold(
                FuncConvert.FromFunc((FSharpList<double> sum, FSharpList<double> product) => add(sum, product)),
                FSharpList<double>.Empty,
                products);
        }
    }
}
