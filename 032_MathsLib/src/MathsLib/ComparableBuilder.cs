/*
 * Bind unwraps a Comparable's value and passes it to the continuation f; the builder's own
 * comparison field is never read here.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class ComparableBuilder<a>
    {
        internal FSharpFunc<a, FSharpFunc<a, int>> comparison;

        public T0 Bind<T0>(Comparable<a> b, FSharpFunc<a, T0> f)
        {
            return f.Invoke(b.a);
        }
    }
}
