/*
 * Wraps operations on RigidTimesScaling as F# function objects so F# code can pass them around as
 * first-class functions. Each nested class derives from FSharpFunc and forwards Invoke to a
 * constructor or member of RigidTimesScaling, and the stateless ones share one static Instance.
 * The applier keeps the transform it applies in a field, and the factory builds one applier per
 * transform, which gives a curried transform-then-point function. CreateFromVectors builds a
 * transform from a point and a pair of vectors.
 */
using System;
using Microsoft.FSharp.Core;
using MathsLib;
using PointsLib;
using PointsLib.Maths;
using System.Collections.Generic;

namespace Builders
{
    static class RigidTimesScalingFunctions
    {
        internal static RigidTimesScaling CreateFromVectors(I3DCoordinate p, Vector3d vec0, Vector3d vec1)
        {
            // Scale is the ratio of the two lengths: vec0 of length 2 and vec1 of length 6 give 3.
            // A zero-length vec0 gives infinity or NaN rather than an exception, because this is
            // double division.
            double a = vec1.Magnitude / vec0.Magnitude;
            // The rotation comes from pairing the X and Y axes with vec0 and vec1, and the point p
            // is passed as the third argument as a vector.
            return new RigidTimesScaling(a, Quaternion.FromVectors(Vector3d.Xhat, Vector3d.Yhat, vec0, vec1), p.AsVector3d());
        }
        [Serializable]
        internal sealed class RigidTimesScalingToArray : FSharpFunc<Vector3d, double[]>
        {
            /// <summary>
            /// Must be assigned before Invoke is called, because Invoke reads it directly and no
            /// constructor sets it.
            /// </summary>
            public RigidTimesScaling @this;
            public override double[] Invoke(Vector3d vec)
            {
                Vector3d scaled;
                double scale = this.@this.scaleFactor;
                Vector3d rotated = this.@this.rotation.Versor().Rotate(vec);
                // Scaling a rotated vector by a scalar gives the same result as rotating the
                // scaled vector, so the order here does not matter. For example, (1,0,0) with an
                // identity rotation and scale 2 yields [2, 0, 0, 0].
                scaled = rotated * scale;
                return new[]
                {
                    scaled.X,
                    scaled.Y,
                    scaled.Z,
                    0.0
                };
            }
        }
        [Serializable]
        internal sealed class RigidTimesScalingApplier : FSharpFunc<I3DCoordinate, I3DCoordinate>
        {
            public RigidTimesScaling Transform;
            [System.Diagnostics.DebuggerNonUserCode]
            internal RigidTimesScalingApplier(RigidTimesScaling i) : base()
            {
                this.Transform = i;
            }
            public override I3DCoordinate Invoke(I3DCoordinate point) => this.Transform.Apply(point);
        }
        [Serializable]
        internal sealed class RigidTimesScalingApplierFactory : FSharpFunc<RigidTimesScaling, FSharpFunc<I3DCoordinate, I3DCoordinate>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RigidTimesScalingApplierFactory() : base()
            {
            }
            public override FSharpFunc<I3DCoordinate, I3DCoordinate> Invoke(RigidTimesScaling i) => new RigidTimesScalingFunctions.RigidTimesScalingApplier(i);
            internal static readonly RigidTimesScalingApplierFactory Instance = new RigidTimesScalingFunctions.RigidTimesScalingApplierFactory();
        }
        [Serializable]
        internal sealed class RigidTimesScalingComposer : OptimizedClosures.FSharpFunc<RigidTimesScaling, RigidTimesScaling, RigidTimesScaling>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RigidTimesScalingComposer() : base()
            {
            }
            /// <summary>
            /// The arguments reach Compose in the order received, so swapping a and b may give a
            /// different transform.
            /// </summary>
            public override RigidTimesScaling Invoke(RigidTimesScaling a, RigidTimesScaling b) => a.Compose(b);
            internal static readonly RigidTimesScalingComposer Instance = new RigidTimesScalingFunctions.RigidTimesScalingComposer();
        }
        [Serializable]
        internal sealed class RigidTimesScalingToVector : FSharpFunc<RigidTimesScaling, VectorNd>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RigidTimesScalingToVector() : base()
            {
            }
            public override VectorNd Invoke(RigidTimesScaling trans) => RigidTimesScaling.ToVectorN(trans);
            internal static readonly RigidTimesScalingToVector Instance = new RigidTimesScalingFunctions.RigidTimesScalingToVector();
        }
        [Serializable]
        internal sealed class RigidTimesScalingFromVector : FSharpFunc<VectorNd, RigidTimesScaling>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RigidTimesScalingFromVector() : base()
            {
            }
            /// <summary>
            /// Pairs with RigidTimesScalingToVector and converts a VectorNd back through
            /// FromVectorN.
            /// </summary>
            public override RigidTimesScaling Invoke(VectorNd scaleThenQuaternionXYZThenVectorXYZ) => RigidTimesScaling.FromVectorN(scaleThenQuaternionXYZThenVectorXYZ);
            internal static readonly RigidTimesScalingFromVector Instance = new RigidTimesScalingFunctions.RigidTimesScalingFromVector();
        }
        [Serializable]
        internal sealed class RigidTimesScalingFromCorrespondences : FSharpFunc<IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>>, RigidTimesScaling>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RigidTimesScalingFromCorrespondences() : base()
            {
            }
            public override RigidTimesScaling Invoke(IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>> atLeast3Cors) => RigidTimesScaling.FromCors(atLeast3Cors);
            internal static readonly RigidTimesScalingFromCorrespondences Instance = new RigidTimesScalingFunctions.RigidTimesScalingFromCorrespondences();
        }
        [Serializable]
        internal sealed class RigidTimesScalingFromTranslation : FSharpFunc<Vector3d, RigidTimesScaling>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal RigidTimesScalingFromTranslation() : base()
            {
            }
            /// <summary>
            /// A scale of 1.0 and a quaternion with first component 1 and the rest 0 leave only the
            /// given vector, as the translation.
            /// </summary>
            public override RigidTimesScaling Invoke(Vector3d vec) => new RigidTimesScaling(1.0, new Quaternion(1.0, 0.0, 0.0, 0.0), vec);
            internal static readonly RigidTimesScalingFunctions.RigidTimesScalingFromTranslation Instance = new RigidTimesScalingFunctions.RigidTimesScalingFromTranslation();
        }
    }
}
