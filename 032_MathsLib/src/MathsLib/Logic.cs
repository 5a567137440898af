/*
 * applyIf(condition) wraps func so that it runs only when condition is true; otherwise the value
 * passes through unchanged.
 */
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public static class Logic
    {
        public static FSharpFunc<FSharpFunc<a, a>, FSharpFunc<a, a>> applyIf<a>(bool condition)
        {
            var notC = !condition;
            return FSharpFunc<FSharpFunc<a, a>, FSharpFunc<a, a>>.FromConverter(func =>
                FSharpFunc<a, a>.FromConverter(value => notC ? value : func.Invoke(value)));
        }
    }
}
