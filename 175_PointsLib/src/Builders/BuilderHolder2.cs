/*
 * Keeps one shared static instance each of the Maybe and PassFail expression builders, plus a
 * mutable static integer counter starting at zero.
 */
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Builders {

    internal static class BuilderHolder2 {
        internal static readonly PointsLib.Expressions.MaybeBuilder Maybe = new PointsLib.Expressions.MaybeBuilder();
        internal static readonly PointsLib.Expressions.PassFailBuilder PassFail = new PointsLib.Expressions.PassFailBuilder();
        internal static int Counter = 0;
    }


}
