/*
 * Builds a transform family that extends the apply, identity and compose functions handed to
 * TransformType. It can turn each transform into a parameter vector and back, estimate a transform
 * from pairs of corresponding points, and optionally make a pure translation.
 */
using System;
using System.Collections.Generic;
using MathsLib;
using Microsoft.FSharp.Core;

namespace PointsLib.Maths
{
    // The constructor of ParametrizedPointTransformType (its fields are in ParametrizedPointTransformType.cs).
    public partial class ParametrizedPointTransformType<T>
    {
        public ParametrizedPointTransformType(
            FSharpFunc<T, FSharpFunc<I3DCoordinate, I3DCoordinate>> apply,
            T identity,
            FSharpFunc<T, FSharpFunc<T, T>> compose,
            int parametrisationDimension,
            FSharpFunc<T, VectorNd> toParameters,
            FSharpFunc<VectorNd, T> fromParameters,
            FSharpFunc<IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>>, T> fromCorrespondences,
            FSharpOption<FSharpFunc<Vector3d, T>> createTranslation)
            : base(apply, identity, compose)
        {
            this.parametrisationDimension = parametrisationDimension;
            this.toParameters = toParameters;
            this.fromParameters = fromParameters;
            this.fromCorrespondences = fromCorrespondences;
            // An F# option: null stands for None, meaning no translation builder was given.
            this.createTranslation = createTranslation;
        }
    }
}
