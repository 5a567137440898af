/*
 * Serializable partial transform type over 3D coordinates. It holds F# functions that turn a
 * transform into a parameter vector and back, and build one from pairs of corresponding points.
 */
using System.Collections.Generic;
using System;
using MathsLib;
using Microsoft.FSharp.Core;

namespace PointsLib.Maths
{
    [System.Serializable]
    public partial class ParametrizedPointTransformType<T> : TransformType<T, I3DCoordinate>
    {
        internal FSharpFunc<T, VectorNd> toParameters;
        /// <summary>
        /// Length of the vector that toParameters yields and fromParameters takes.
        /// </summary>
        internal int parametrisationDimension;
        internal FSharpFunc<VectorNd, T> fromParameters;
        internal FSharpFunc<IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>>, T> fromCorrespondences;
        /// <summary>
        /// Optional builder of a transform from a translation vector; may be absent.
        /// </summary>
        internal FSharpOption<FSharpFunc<Vector3d, T>> createTranslation;
    }
}
