/*
 * Wraps RigidTransform operations as F# function objects so that F#-style code can pass them
 * around as first-class curried values. The stateless conversions (to and from VectorNd, from
 * point correspondences, translation from a vector) and the two factories are shared through
 * static Instance singletons. Each factory takes a transform and returns a closure that captures
 * it. That closure then applies the transform to a point or composes it with another transform.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using MathsLib;
using PointsLib;
using PointsLib.Maths;

namespace Builders
{
    internal static class RigidTransformFunctions
    {
        internal sealed class RotateVectorToArray : FSharpFunc<Vector3d, double[]>
        {
            public RigidTransform @this;

            public override double[] Invoke(Vector3d vec)
            {
                // The versor is rebuilt and the rotation rerun for each of X, Y and Z, but every
                // component comes from rotating the same input by the same rotation.
                return new double[]
                {
                    @this.rotation.Versor().Rotate(vec).X,
                    @this.rotation.Versor().Rotate(vec).Y,
                    @this.rotation.Versor().Rotate(vec).Z,
                    0d
                };
            }
        }

        internal sealed class ApplyTransformFunction : FSharpFunc<PointsLib.I3DCoordinate, PointsLib.I3DCoordinate>
        {
            public RigidTransform Transform;

            internal ApplyTransformFunction(RigidTransform transform)
            {
                this.Transform = transform;
            }

            public override I3DCoordinate Invoke(I3DCoordinate point)
            {
                return Transform.Apply(point);
            }
        }

        /// <summary>
        /// First step of a curried apply: Invoke(t) returns a function that maps each point p to
        /// t.Apply(p), and a new ApplyTransformFunction is allocated on every call.
        /// </summary>
        internal sealed class ApplyTransformFactory : FSharpFunc<PointsLib.Maths.RigidTransform, FSharpFunc<PointsLib.I3DCoordinate, PointsLib.I3DCoordinate>>
        {
            internal static readonly ApplyTransformFactory Instance = new ApplyTransformFactory();

            public override FSharpFunc<PointsLib.I3DCoordinate, PointsLib.I3DCoordinate> Invoke(
                PointsLib.Maths.RigidTransform transform)
            {
                return new ApplyTransformFunction(transform);
            }
        }

        internal sealed class ComposeTransformFunction : FSharpFunc<PointsLib.Maths.RigidTransform, PointsLib.Maths.RigidTransform>
        {
            public RigidTransform Transform;

            internal ComposeTransformFunction(RigidTransform transform)
            {
                this.Transform = transform;
            }

            /// <summary>
            /// The captured transform is the receiver of Compose and the argument is passed in. So
            /// for the factory output f, f(a)(b) evaluates a.Compose(b), and swapping a and b
            /// changes which transform is the receiver.
            /// </summary>
            public override RigidTransform Invoke(RigidTransform other)
            {
                return Transform.Compose(other);
            }
        }

        internal sealed class ComposeTransformFactory :
            FSharpFunc<PointsLib.Maths.RigidTransform, FSharpFunc<PointsLib.Maths.RigidTransform,
                PointsLib.Maths.RigidTransform>>
        {
            internal static readonly ComposeTransformFactory Instance = new ComposeTransformFactory();

            public override FSharpFunc<PointsLib.Maths.RigidTransform, PointsLib.Maths.RigidTransform> Invoke(
                RigidTransform transform)
            {
                return new ComposeTransformFunction(transform);
            }
        }

        internal sealed class ToVectorNFunction : FSharpFunc<PointsLib.Maths.RigidTransform, VectorNd>
        {
            internal static readonly ToVectorNFunction Instance = new ToVectorNFunction();

            public override VectorNd Invoke(PointsLib.Maths.RigidTransform trans)
            {
                return RigidTransform.ToVectorN(trans);
            }
        }

        internal sealed class FromVectorNFunction : FSharpFunc<VectorNd, PointsLib.Maths.RigidTransform>
        {
            internal static readonly FromVectorNFunction Instance = new FromVectorNFunction();

            public override PointsLib.Maths.RigidTransform Invoke(VectorNd quaternionXYZThenVectorXYZ)
            {
                return RigidTransform.FromVectorN(quaternionXYZThenVectorXYZ);
            }
        }

        internal sealed class FromCorrespondencesFunction :
            FSharpFunc<IEnumerable<Tuple<PointsLib.I3DCoordinate, PointsLib.I3DCoordinate>>,
                PointsLib.Maths.RigidTransform>
        {
            internal static readonly FromCorrespondencesFunction Instance = new FromCorrespondencesFunction();

            /// <summary>
            /// The correspondence pairs are forwarded unchanged to RigidTransform.FromCors, with no
            /// count check made here before the call.
            /// </summary>
            public override RigidTransform Invoke(IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>> atLeast3Cors)
            {
                return RigidTransform.FromCors(atLeast3Cors);
            }
        }

        internal sealed class TranslationFromVectorFunction : FSharpFunc<Vector3d, RigidTransform>
        {
            internal static readonly TranslationFromVectorFunction Instance = new TranslationFromVectorFunction();

            public override RigidTransform Invoke(Vector3d vec)
            {
                // The rotation is always the fixed quaternion (1, 0, 0, 0); only the translation
                // comes from the input vector.
                return new RigidTransform(new Quaternion(1d, 0d, 0d, 0d), vec);
            }
        }
    }
}
