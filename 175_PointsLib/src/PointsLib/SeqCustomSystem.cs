/*
 * Lets callers holding any IEnumerable<a> and a Func<a, a, bool> ordering take the nth element, a
 * fractionile or a fraction-sized filter of it. nthElement and fractionile enumerate the whole
 * sequence into an array with SeqModule.ToArray and then call ArrayCustom. fractionileFilter
 * instead hands the sequence itself to SeqCustom.fractionileFilter without enumerating it here.
 * Each call wraps compf in a new closure object whose constructor stores it in a public field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace PointsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class SeqCustomSystem
    {
        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a nthElement<a>(Func<a, a, bool> compf, int c, IEnumerable<a> b)
        {
            // The sequence is enumerated in full, once, before selection, even though only one
            // element is returned.
            return ArrayCustom.nthElement(new SeqNthFuncComparer<a>(compf), c, SeqModule.ToArray(b));
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static IEnumerable<a> fractionileFilter<a>(Func<a, a, bool> compf, double c, IEnumerable<a> b)
        {
            // The result stays an IEnumerable<a>; whether and when b is enumerated is decided by
            // SeqCustom.fractionileFilter, not here.
            return SeqCustom.fractionileFilter(new SeqFractionileFilterComparer<a>(compf), c, b);
        }

        [CompilationArgumentCounts(new[] { 1, 1, 1 })]
        public static a fractionile<a>(Func<a, a, bool> compf, double c, IEnumerable<a> b)
        {
            // c goes to ArrayCustom.fractionile as given, with no range check here, after the
            // whole sequence has been copied to an array.
            return ArrayCustom.fractionile(new SeqFractionileFuncComparer<a>(compf), c, SeqModule.ToArray(b));
        }

        [Serializable]
        internal sealed partial class SeqFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal SeqFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class SeqNthFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal SeqNthFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class SeqFractionileFilterComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal SeqFractionileFilterComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class SeqSortFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal SeqSortFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }

        [Serializable]
        internal sealed partial class SeqFractionileFuncComparer<a> : OptimizedClosures.FSharpFunc<a, a, bool>
        {
            public Func<a, a, bool> compf;

            [DebuggerNonUserCode]
            internal SeqFractionileFuncComparer(Func<a, a, bool> compf)
            {
                this.compf = compf;
            }
        }
    }
}
