using Microsoft.FSharp.Core;

namespace MathsLib
{
    /// <summary>
    /// AutoOpen makes these operators visible without qualification when the namespace is opened
    /// from F#.
    /// </summary>
    [AutoOpen]
    public static class VectorOperators
    {
        /// <summary> Performs the cross product on the given vectors left*right </summary>
        /// <param name="cross">The cross product function.</param>
        /// <param name="vec1">The first vector.</param>
        /// <param name="vec2">The second vector.</param>
        public static T Cross<T>(FSharpFunc<T, FSharpFunc<T, T>> cross, T vec1, T vec2)
        {
            // The curried F# function is applied to both arguments in one call. For the cross
            // product, argument order decides the sign of the result.
            return FSharpFunc<T, T>.InvokeFast(cross, vec1, vec2);
        }
    }

    /// <summary>
    /// These helpers take the vector operation as an F# function, so they work with any vector type
    /// T.
    /// </summary>
    public static class Vectord
    {
        /// <summary> Does the dot (inner) product on vectors </summary>
        /// <param name="dot">The dot product function.</param>
        /// <param name="vector1">The first vector.</param>
        /// <param name="vector2">The second vector.</param>
        public static double Dot<T>(FSharpFunc<T, FSharpFunc<T, double>> dot, T vector1, T vector2)
        {
            return FSharpFunc<T, T>.InvokeFast(dot, vector1, vector2);
        }

        /// <summary> Takes the cross (vector) product of two vectors </summary>
        /// <param name="cross">The cross product function.</param>
        /// <param name="vector1">The first vector.</param>
        /// <param name="vector2">The second vector.</param>
        public static T CrossProduct<T>(FSharpFunc<T, FSharpFunc<T, T>> cross, T vector1, T vector2)
        {
            // Swapping vector1 and vector2 negates a true cross product.
            return FSharpFunc<T, T>.InvokeFast(cross, vector1, vector2);
        }

        /// <summary> Checks which vector in a given pair has the smallest SqMagnitude </summary>
        /// <param name="sqMagnitude">The function returning the squared magnitude of a vector.</param>
        /// <param name="vec1">The first vector.</param>
        /// <param name="vec2">The second vector.</param>
        public static T MinByMagnitude<T>(FSharpFunc<T, double> sqMagnitude, T vec1, T vec2)
        {
            // Squared magnitudes are compared, which avoids a square root and gives the same
            // order. On a tie, vec2 is returned.
            if (sqMagnitude.Invoke(vec1) < sqMagnitude.Invoke(vec2)) return vec1; else return vec2;
        }

        ///<summary> Checks which vector in a given pair has the largest SqMagnitude </summary>
        /// <param name="sqMagnitude">The function returning the squared magnitude of a vector.</param>
        /// <param name="vec1">The first vector.</param>
        /// <param name="vec2">The second vector.</param>
        public static T MaxByMagnitude<T>(FSharpFunc<T, double> sqMagnitude, T vec1, T vec2)
        {
            // On a tie vec2 is returned here too, so MinByMagnitude and MaxByMagnitude give the
            // same vector for equal magnitudes.
            if (sqMagnitude.Invoke(vec1) > sqMagnitude.Invoke(vec2)) return vec1; else return vec2;
        }
    }
}
