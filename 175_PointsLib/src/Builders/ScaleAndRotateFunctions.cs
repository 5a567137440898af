/*
 * Exposes ScaleAndRotate operations as F# function objects. Each is a sealed FSharpFunc subclass
 * whose Invoke forwards to ScaleAndRotate or to its quaternion. The stateless wrappers share one
 * static Instance. The applier keeps the transform it applies, and the factory creates one applier
 * per transform to give a curried transform-then-point function. The composer combines two
 * transforms by multiplying their quaternions, and the remaining wrappers convert to and from
 * VectorNd or fit a transform to point correspondences.
 */
using System;
using Microsoft.FSharp.Core;
using MathsLib;
using PointsLib;
using PointsLib.Maths;
using System.Collections.Generic;

namespace Builders
{
    static class ScaleAndRotateFunctions
    {
        /// <summary>
        /// Returns the transformed vector as a homogeneous direction whose last entry is 0.0. Apply
        /// is evaluated once per component, so it runs three times per call.
        /// </summary>
        internal static double[] ToHomogeneousArray(ScaleAndRotate @this, Vector3d vec) => new[] { @this.Apply(vec).X, @this.Apply(vec).Y, @this.Apply(vec).Z, 0.0 };
        [Serializable]
        internal sealed class ScaleAndRotateApplier : FSharpFunc<I3DCoordinate, I3DCoordinate>
        {
            /// <summary>
            /// Set by the constructor and read on every Invoke.
            /// </summary>
            public ScaleAndRotate Transform;
            [System.Diagnostics.DebuggerNonUserCode]
            internal ScaleAndRotateApplier(ScaleAndRotate i) : base()
            {
                this.Transform = i;
            }
            public override I3DCoordinate Invoke(I3DCoordinate point) => this.Transform.Apply(point);
        }
        [Serializable]
        internal sealed class ScaleAndRotateApplierFactory : FSharpFunc<ScaleAndRotate, FSharpFunc<I3DCoordinate, I3DCoordinate>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ScaleAndRotateApplierFactory() : base()
            {
            }
            /// <summary>
            /// Each call wraps the given transform in a fresh applier, so applying the result to a
            /// point later uses that transform.
            /// </summary>
            public override FSharpFunc<I3DCoordinate, I3DCoordinate> Invoke(ScaleAndRotate i) => new ScaleAndRotateFunctions.ScaleAndRotateApplier(i);
            internal static readonly ScaleAndRotateApplierFactory Instance = new ScaleAndRotateFunctions.ScaleAndRotateApplierFactory();
        }
        [Serializable]
        internal sealed class ScaleAndRotateComposer : OptimizedClosures.FSharpFunc<ScaleAndRotate, ScaleAndRotate, ScaleAndRotate>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ScaleAndRotateComposer() : base()
            {
            }
            /// <summary>
            /// The result wraps only the product of the two quaternions. Quaternion multiplication
            /// is not commutative, so the order of a and b is part of the result.
            /// </summary>
            public override ScaleAndRotate Invoke(ScaleAndRotate a, ScaleAndRotate b) => new ScaleAndRotate(a.quaternion.Multiply(b.quaternion));
            internal static readonly ScaleAndRotateComposer Instance = new ScaleAndRotateComposer();
        }
        [Serializable]
        internal sealed class ScaleAndRotateToVector : FSharpFunc<ScaleAndRotate, VectorNd>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ScaleAndRotateToVector() : base()
            {
            }
            public override VectorNd Invoke(ScaleAndRotate trans) => ScaleAndRotate.ToVectorNd(trans);
            internal static readonly ScaleAndRotateToVector Instance = new ScaleAndRotateToVector();
        }
        [Serializable]
        internal sealed class ScaleAndRotateFromVector : FSharpFunc<VectorNd, ScaleAndRotate>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ScaleAndRotateFromVector() : base()
            {
            }
            /// <summary>
            /// Converts back through FromVectorNd and pairs with ScaleAndRotateToVector, which uses
            /// ToVectorNd.
            /// </summary>
            public override ScaleAndRotate Invoke(VectorNd quaternionCoords) => ScaleAndRotate.FromVectorNd(quaternionCoords);
            internal static readonly ScaleAndRotateFromVector Instance = new ScaleAndRotateFromVector();
        }
        [Serializable]
        internal sealed class ScaleAndRotateFromCorrespondences : FSharpFunc<IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>>, ScaleAndRotate>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal ScaleAndRotateFromCorrespondences() : base()
            {
            }
            /// <summary>
            /// Hands the whole fit to ScaleAndRotate.FromCors and passes the sequence through
            /// unchanged.
            /// </summary>
            public override ScaleAndRotate Invoke(IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>> atLeast2Cors) => ScaleAndRotate.FromCors(atLeast2Cors);
            internal static readonly ScaleAndRotateFromCorrespondences Instance = new ScaleAndRotateFromCorrespondences();
        }
    }
}
