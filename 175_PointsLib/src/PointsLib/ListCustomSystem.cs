/*
 * Lets callers holding an F# list and a .NET predicate Func<a, a, bool> take the nth element, a
 * fractionile or the median under that ordering. Each method copies the list into an array with
 * ListModule.ToArray and hands it to the array routines in ArrayCustom, with compf wrapped in a
 * new closure object. Every call therefore walks the whole list once before selecting. No state is
 * kept between calls, and the closure classes store the predicate given to their constructors in a
 * public field.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class ListCustomSystem
    {
        /// <summary>
        /// c is not checked here and goes to ArrayCustom.nthElement as given, together with a fresh
        /// array copy of b.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a nthElement<a>(Func<a, a, bool> compf, int c, FSharpList<a> b)
        {
            return ArrayCustom.nthElement(new ListNthFuncComparer<a>(compf), c, ListModule.ToArray(b));
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a fractionile<a>(Func<a, a, bool> compf, double c, FSharpList<a> b)
        {
            // The list is copied to an array on every call, so repeated queries on one list repeat
            // the full copy each time.
            return ArrayCustom.fractionile(new ListFractionileFuncComparer<a>(compf), c, ListModule.ToArray(b));
        }

        /// <summary>
        /// The median is the fractionile at 0.5 of inlist under compf.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a median<a>(FSharpList<a> inlist, Func<a, a, bool> compf, FSharpList<a> b)
        {
            // Unlike the other methods here, the list comes first and the predicate second, and
            // the fraction is fixed at 0.5.
            return ArrayCustom.fractionile(new ListMedianFuncComparer<a>(compf), 0.5, ListModule.ToArray(inlist));
        }

        [Serializable]
        internal sealed partial class ListFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            /// <summary>
            /// The caller's ordering predicate, stored as given by the constructor.
            /// </summary>
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ListFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ListNthFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ListNthFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ListSortFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ListSortFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ListFilterFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ListFilterFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ListFractionileFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ListFractionileFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ListMedianFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ListMedianFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }
    }
}
