/*
 * Adapts plain .NET predicates of type Func<a, a, bool> to the F# closure form that the
 * ArrayCustom routines take. C# callers can then pick the least elements, the nth element, a
 * fractionile, a fraction-sized selection or a trimmed middle under their own ordering. Each
 * public method wraps compf in a new closure object and forwards its other arguments to
 * ArrayCustom, keeping no state between calls. The closure classes below store the predicate their
 * constructors receive in a public field.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class ArrayCustomSystem
    {
        /// <summary>
        /// CompilationArgumentCounts with three ones tells F# callers to see the three parameters
        /// as curried single arguments, so firstNElements compf c b can be partially applied; every
        /// method in this class carries the same marking.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a[] firstNElements<a>(Func<a, a, bool> compf, int c, a[] b)
        {
            // A new wrapper is built on every call, so compf may differ from call to call; c and b
            // go to ArrayCustom.leastNElements unchanged.
            return ArrayCustom.leastNElements(new ArrayFirstNFuncComparer<a>(compf), c, b);
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a nthElement<a>(Func<a, a, bool> compf, int c, a[] b)
        {
            return ArrayCustom.nthElement(new ArrayNthFuncComparer<a>(compf), c, b);
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a[] fractionileFilter<a>(Func<a, a, bool> compf, double c, a[] b)
        {
            // The count is the length times c, truncated toward zero by the int cast: 10 elements
            // with c = 0.25 give 2.5, so 2 elements are asked for. c is not clamped here, so
            // values outside 0 to 1 reach leastNElements as counts below zero or above the length.
            return ArrayCustom.leastNElements(new ArrayFractionileFilterFuncComparer<a>(compf), (int)(ArrayModule.Length(b) * c), b);
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a[] keepMiddle<a>(Func<a, a, bool> compf, double c, a[] b)
        {
            // Unlike fractionileFilter, the fraction c is passed on as a double rather than
            // converted to a count here.
            return ArrayCustom.keepMiddle(new ArrayKeepMiddleFuncComparer<a>(compf), c, b);
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a fractionile<a>(Func<a, a, bool> compf, double c, a[] b)
        {
            return ArrayCustom.fractionile(new ArrayFractionileFuncComparer<a>(compf), c, b);
        }

        /// <summary>
        /// Median of inarray under compf, taken as its fractionile at 0.5.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a median<a>(a[] inarray, Func<a, a, bool> compf, a[] b)
        {
            return ArrayCustom.fractionile(new ArrayMedianFuncComparer<a>(compf), 0.5, inarray);
        }

        [Serializable]
        internal sealed partial class ArrayFirstNFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            /// <summary>
            /// The caller's ordering predicate, assigned once by the constructor.
            /// </summary>
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ArrayFirstNFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ArrayNthFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ArrayNthFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ArrayFractionileFilterFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ArrayFractionileFilterFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ArrayKeepMiddleFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ArrayKeepMiddleFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ArrayFractionileFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ArrayFractionileFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class ArrayMedianFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal ArrayMedianFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }
    }
}
