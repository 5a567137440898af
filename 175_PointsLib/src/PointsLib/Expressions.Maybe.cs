using Microsoft.FSharp.Core;

namespace PointsLib
{
    // The option ("maybe") computation builder of Expressions (PointsLibFSharp.cs).
    public static partial class Expressions
    {
        public class MaybeBuilder
        {
            /// <summary>None stops the chain; Some x goes on to f x.</summary>
            public FSharpOption<b> Bind<a, b>(FSharpOption<a> x, FSharpFunc<a, FSharpOption<b>> f)
            {
                return x == null ? null : f.Invoke(x.Value);
            }

            public FSharpOption<a> Return<a>(a x)
            {
                return FSharpOption<a>.Some(x);
            }
        }
    }
}
