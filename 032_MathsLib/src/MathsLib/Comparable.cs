/*
 * Wraps a value together with a curried comparison function so it can be ordered through
 * IComparable. Ordering calls the stored function, while equality ignores that function and
 * compares only the wrapped values with F# generic equality.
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
    public class Comparable<T0> : IComparable
    {
        internal FSharpFunc<T0, FSharpFunc<T0, int>> comparison;
        internal T0 a;

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                // A null argument always sorts below any instance.
                return 1;
            }
            if (obj is Comparable<T0> other)
            {
                // Uses this instance's comparison function even if the other instance holds a
                // different one.
                return FSharpFunc<T0, T0>.InvokeFast<int>(this.comparison, this.a, other.a);
            }
            throw new ArgumentException("types don't match");
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is Comparable<T0> other)
            {
                T0 thisValue = this.a;
                T0 otherValue = other.a;
                return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<T0>(thisValue, otherValue);
            }
            return false;
        }
    }
}
