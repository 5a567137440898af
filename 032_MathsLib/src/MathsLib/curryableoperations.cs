/*
 * Applies curried two-argument functions to a pair of values in fixed orders, and chains three
 * such functions around a shared first argument.
 */
using Microsoft.FSharp.Core;

namespace MathsLib
{
    
    public static class CurryableOperations
    {
        /// <summary>
        /// Add, Subtract and Divide pass t2 before t1, so they return func t2 t1; Multiply passes
        /// t1 first instead.
        /// </summary>
        public static c CurriedAdd<a, b, c>(FSharpFunc<b, FSharpFunc<a, c>> func, a t1, b t2)
        {
            return func.Invoke(t2).Invoke(t1);

        }
        public static c CurriedSubtract<a, b, c>(FSharpFunc<b, FSharpFunc<a, c>> func, a t1, b t2)
        {
            return func.Invoke(t2).Invoke(t1);

        }
        public static c CurriedMultiply<a, b, c>(FSharpFunc<a, FSharpFunc<b, c>> func, a t1, b t2)
        {
            return func.Invoke(t1).Invoke(t2);

        }
        public static c CurriedDivide<a, b, c>(FSharpFunc<b, FSharpFunc<a, c>> func, a t1, b t2)
        {
            return func.Invoke(t2).Invoke(t1);

        }
        public static e CombineThreeOperations<a,b,c,d,e>(FSharpFunc<a,FSharpFunc<b,d>> f, FSharpFunc<c,FSharpFunc<a,b>> X, FSharpFunc<d,FSharpFunc<a,e>> Y, a first, c second)
        {
            // X combines second with first, f combines first with that result, and Y combines f's
            // result with first again.
            var xResult = X.Invoke(second).Invoke(first);
            var fResult = f.Invoke(first).Invoke(xResult);
            return Y.Invoke(fResult).Invoke(first);

        }
    }
}
