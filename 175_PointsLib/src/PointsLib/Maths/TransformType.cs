using Microsoft.FSharp.Core;

namespace PointsLib.Maths
{
    /// <summary>
    /// A family of transforms T acting on points P: how to apply one, the identity, and how to
    /// compose two (first, then second).
    /// </summary>
    [System.Serializable]
    public class TransformType<T, P>
    {
        internal FSharpFunc<T, FSharpFunc<P, P>> apply;
        internal T identity;
        internal FSharpFunc<T, FSharpFunc<T, T>> compose;

        public TransformType(FSharpFunc<T, FSharpFunc<P, P>> apply, T identity, FSharpFunc<T, FSharpFunc<T, T>> compose)
        {
            this.apply = apply;
            this.identity = identity;
            this.compose = compose;
        }

        public P Apply(T transform, P point) => FSharpFunc<T, P>.InvokeFast(apply, transform, point);

        public T Identity => identity;

        public T Compose(T first, T second) => FSharpFunc<T, T>.InvokeFast(compose, first, second);
    }
}
