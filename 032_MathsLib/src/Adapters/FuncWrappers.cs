/*
 * Wraps .NET Func delegates as FSharpFunc closures so code that expects F# functions can call
 * them. Each of the two adapters stores its delegate at construction and forwards every Invoke
 * call to it unchanged.
 */
using System;
using Microsoft.FSharp.Core;

namespace Adapters
{
    static class FuncWrappers
    {
        internal sealed class ComparisonFuncAdapter<a, b> : FSharpFunc<a, b>
        {
            public Func<a, b> comparisonFunction;
            /// <summary>
            /// The delegate is read from the public field at call time, so reassigning the field
            /// changes later results.
            /// </summary>
            public override b Invoke(a arg)
            {
                return this.comparisonFunction.Invoke(arg);
            }
            [System.Diagnostics.DebuggerNonUserCode]
            internal ComparisonFuncAdapter(Func<a, b> comparisonFunction)
            {
                this.comparisonFunction = comparisonFunction;
            }
        }

        internal sealed class CategoriserAdapter<key, value> : FSharpFunc<key, value>
        {
            public Func<key, value> categoriser;
            public override value Invoke(key arg)
            {
                return this.categoriser.Invoke(arg);
            }
            [System.Diagnostics.DebuggerNonUserCode]
            internal CategoriserAdapter(Func<key, value> categoriser)
            {
                this.categoriser = categoriser;
            }
        }
    }
}
