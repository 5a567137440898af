/*
 * Represents a similarity transform that maps a vector v to scaleFactor · rotation(v) +
 * translation. It supports applying, composing, inverting, turning into a 4×4 column matrix and
 * packing into or out of a 7-element vector. Further constructors build it from point-and-vector
 * frames, from three point correspondences, or from a single scale, rotation or translation.
 * Parametrisation bundles the identity, the composer, the vector conversions, the correspondence
 * builder and the translation builder under dimension 7, so generic fitting code can work with the
 * transform as parameters.
 */
using MathsLib;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Collections.Generic;
using Builders;
using FSharpList = Microsoft.FSharp.Collections.FSharpList<double[]>;

namespace PointsLib.Maths
{
    [Serializable]
    public partial class RigidTimesScaling {
        /// <summary>
        /// Translation is added last, after rotation and scaling.
        /// </summary>
        internal Vector3d translation;
        internal double scaleFactor;
        /// <summary>
        /// This quaternion may not be unit length. Compose, Inverse, ToVectorN and the Rotation
        /// property normalise it with Versor(), while Apply uses it as stored.
        /// </summary>
        internal Quaternion rotation;
        /// <summary>
        /// Rotation comes first, then scaling, then translation. For example, scale 2, no rotation
        /// and translation (1,0,0) map (1,1,1) to (2,2,2) + (1,0,0) = (3,2,2).
        /// </summary>
        public Vector3d Apply(Vector3d vec) {
            return rotation.Rotate(vec) * scaleFactor + translation;
        }

        /// <summary>
        /// The result is a new Point3D and the input point is left as it was.
        /// </summary>
        public I3DCoordinate Apply(I3DCoordinate point) {
            Vector3d fromCoord = point.AsVector3d();
            var beforeFirst = this.Apply(fromCoord);
            return new Point3D(beforeFirst);
        }
        public Vector3d Translation => translation;
        public Quaternion Rotation => rotation.Versor();
        public double ScaleFactor => this.scaleFactor;
        /// <summary>
        /// Gives the transform that applies other first and then this: scales multiply, rotations
        /// multiply, and other's translation is rotated and scaled by this before being added. For
        /// example, translation (1,0,0) composed with scaling 2 maps (1,1,1) to (2,2,2) + (1,0,0) =
        /// (3,2,2).
        /// </summary>
        public RigidTimesScaling Compose(RigidTimesScaling other) {
            var newScale = this.scaleFactor * other.scaleFactor;
            var newRotation = this.rotation.Versor().Multiply(other.rotation.Versor());
            var newTranslate = translation + this.rotation.Versor().Rotate(other.translation) * scaleFactor;
            var transform = new RigidTimesScaling(newScale, newRotation, newTranslate);
            return transform;
        }

        /// <summary>
        /// Undoes Apply in reverse order: subtract the translation, rotate back by the inverse
        /// versor, then divide by the scale. A scale factor of 0 gives 1/0, which is infinity.
        /// </summary>
        public RigidTimesScaling Inverse() {
            RigidTimesScaling rotationOnly = CreateScaling(1.0 / scaleFactor) * CreateRotation(rotation.Versor().Inverse());
            return rotationOnly * CreateTranslation(-translation);
        }

        /// <summary>
        /// The layout is scale, then the versor's x,y,z, then translation x,y,z, for 7 values. The
        /// real part is dropped and restored by FromVectorN as non-negative, so a versor with a
        /// negative real part is negated first; q and -q give the same rotation.
        /// </summary>
        internal static VectorNd ToVectorN(RigidTimesScaling trans) {
            var versor = trans.rotation.Versor();
            var sign = versor.W < 0 ? -1.0 : 1.0;
            var seq = new double[] {
                    trans.scaleFactor,
                    sign * versor.X,
                    sign * versor.Y,
                    sign * versor.Z,
                    trans.translation.X,
                    trans.translation.Y,
                    trans.translation.Z
                };
            return new VectorNd(seq);
        }
        /// <summary>
        /// The first three columns come from mapping the X, Y and Z unit vectors through
        /// RigidTimesScalingToArray. The last column is the translation with a homogeneous 1
        /// appended.
        /// </summary>
        public RealMatrix ToMatrix() {
            var transVector = new double[] {
                translation.X,
                translation.Y,
                translation.Z,
                1.0
            };
            var vectorSet =
            ListModule.Append(
                ListModule.Map<Vector3d, double[]>(
                    new RigidTimesScalingFunctions.RigidTimesScalingToArray(this),
                    ListModule.OfArray<Vector3d>(
                        new Vector3d[] {
                            Vector3d.Xhat,
                            Vector3d.Yhat,
                            Vector3d.Zhat})),
                FSharpList.Cons(transVector, FSharpList.Empty));
            return RealMatrix.FromColumnVectors(vectorSet);
        }
        /// <summary>
        /// The transform built from the before frame is inverted and applied first, then the after
        /// frame's transform is applied. Together they carry the before point and vectors onto the
        /// after ones.
        /// </summary>
        public static RigidTimesScaling FromPointsWithVectors(I3DCoordinate beforePoint,
                        Vector3d beforeVector0,
                        Vector3d beforeVector1,
                        I3DCoordinate afterPoint,
                        Vector3d afterVector0,
                        Vector3d afterVector1) {
            var toTransformBefore = RigidTimesScalingFunctions.CreateFromVectors(beforePoint,
                                    beforeVector0,
                                    beforeVector1).Inverse();
            var fromBefToAfter = RigidTimesScalingFunctions.CreateFromVectors(afterPoint,
                                    afterVector0,
                                    afterVector1);
            return fromBefToAfter * toTransformBefore;

        }
        /// <summary>
        /// Requires exactly 7 values, laid out as ToVectorN writes them. The real part is rebuilt
        /// as sqrt(1 − (x² + y² + z²)), which is never negative; for example (0, 0, 0.6) gives 0.8.
        /// If the squared length is above 1, the square root is NaN.
        /// </summary>
        public static RigidTimesScaling FromVectorN(VectorNd scaleThenQuaternionXYZThenVectorXYZ) {
            switch (scaleThenQuaternionXYZThenVectorXYZ.Count - 7) {
                case 0: {
                    double scale = scaleThenQuaternionXYZThenVectorXYZ[0];
                    double quaternionX = scaleThenQuaternionXYZThenVectorXYZ[1];
                    double quaternionY = scaleThenQuaternionXYZThenVectorXYZ[2];
                    double quaternionZ = scaleThenQuaternionXYZThenVectorXYZ[3];
                    double realPartOfQuaternion = Math.Sqrt(1 - (quaternionX * quaternionX + quaternionY * quaternionY + quaternionZ * quaternionZ));
                    Quaternion quaternionPartOfQuaternion = new Quaternion(realPartOfQuaternion, quaternionX, quaternionY, quaternionZ);
                    double vectorX = scaleThenQuaternionXYZThenVectorXYZ[4];
                    double vectorY = scaleThenQuaternionXYZThenVectorXYZ[5];
                    double vectorZ = scaleThenQuaternionXYZThenVectorXYZ[6];


                    return new RigidTimesScaling(scale, quaternionPartOfQuaternion, new Vector3d(vectorX, vectorY, vectorZ));
                }

                default: {
                    throw new ArgumentException("The length of scaleThenQuaternionXYZThenVectorXYZ must be 7");
                }
            }
        }

        internal static RigidTimesScaling FromCors(
                IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>> atLeast3Cors) {
            // Only the first three pairs are read and any extra pairs are ignored. The pattern
            // matches only when the list has at least three elements, so fewer pairs throw
            // ArgumentException.
            var first3 = SeqModule.ToList(SeqModule.Truncate(3, atLeast3Cors));
            switch (first3) {
                case FSharpList<Tuple<I3DCoordinate, I3DCoordinate>> cons
                     when cons.TailOrNull != null
                     && cons.TailOrNull.TailOrNull != null
                     && cons.TailOrNull.TailOrNull.TailOrNull != null: {
                    // The first pair serves as the origin on each side, and the displacements from
                    // it to the second and third points serve as the frame vectors.
                    var thirdPair = cons.TailOrNull.TailOrNull.HeadOrDefault;
                    var secondPair = cons.TailOrNull.HeadOrDefault;
                    var firstPair = cons.HeadOrDefault;
                    var beforeOrigin = firstPair.Item1;
                    var afterOrigin = firstPair.Item2;
                    var beforeSecond = secondPair.Item1;
                    var afterSecond = secondPair.Item2;
                    var beforeThird = thirdPair.Item1;
                    var afterThird = thirdPair.Item2;
                    return FromPointsWithVectors(beforeOrigin,
                                                 CoordinateExtensionsFSharp.DisplacementToPoint(beforeOrigin, beforeSecond),
                                                 CoordinateExtensionsFSharp.DisplacementToPoint(beforeOrigin, beforeThird),
                                                 afterOrigin,
                                                 CoordinateExtensionsFSharp.DisplacementToPoint(afterOrigin, afterSecond),
                                                 CoordinateExtensionsFSharp.DisplacementToPoint(afterOrigin, afterThird));
                }

                default: {
                    throw new ArgumentException("You need at least 3 correspondences to make a Rigid-Times-Scaling Transform");
                }
            }
        }

        public static RigidTimesScaling Create(double scale, Vector3d vec, Quaternion q) {
            return new RigidTimesScaling(scale, q, vec);
        }


        /// <summary>
        /// The quaternion (1,0,0,0) is the identity rotation, so only the translation has an
        /// effect.
        /// </summary>
        public static RigidTimesScaling CreateTranslation(Vector3d vec) =>
            new RigidTimesScaling(1.0, new Quaternion(1, 0, 0, 0), vec);
        public static RigidTimesScaling CreateRotation(Quaternion q) =>
            new RigidTimesScaling(1.0, q, Vector3d.Zero);
        public static RigidTimesScaling CreateScaling(double scale) =>
            new RigidTimesScaling(scale, new Quaternion(1, 0, 0, 0), Vector3d.Zero);

        public static RigidTimesScaling Invert(RigidTimesScaling transform) => transform.Inverse();
        /// <summary>
        /// A new identity instance is built on every access.
        /// </summary>
        public static RigidTimesScaling Id => new RigidTimesScaling(1.0, new Quaternion(1, 0, 0, 0),
                 Vector3d.Zero);
        public static RigidTimesScaling operator *(RigidTimesScaling first, RigidTimesScaling second) =>
            first.Compose(second);

        /// <summary>
        /// Scales the whole result of second, translation included; for example, 2 * T has twice
        /// T's scale and twice T's translation.
        /// </summary>
        public static RigidTimesScaling operator *(double scale, RigidTimesScaling second) =>
            new RigidTimesScaling(scale, new Quaternion(1, 0, 0, 0), Vector3d.Zero).Compose(second);

        /// <summary>
        /// The dimension 7 matches the ToVectorN/FromVectorN layout. A new bundle is built on each
        /// get, and the translation builder is passed as an optional (Some) entry.
        /// </summary>
        public static ParametrizedPointTransformType<RigidTimesScaling> Parametrisation {
            get {
                return new ParametrizedPointTransformType<RigidTimesScaling>(RigidTimesScalingFunctions.RigidTimesScalingApplierFactory.Instance,
                                                                                RigidTimesScaling.Id,
                                                                                RigidTimesScalingFunctions.RigidTimesScalingComposer.Instance,
                                                                                7,
                                                                                RigidTimesScalingFunctions.RigidTimesScalingToVector.Instance,
                                                                                RigidTimesScalingFunctions.RigidTimesScalingFromVector.Instance,
                                                                                RigidTimesScalingFunctions.RigidTimesScalingFromCorrespondences.Instance,
                                                                                FSharpOption<FSharpFunc<Vector3d, RigidTimesScaling>>.Some(RigidTimesScalingFunctions.RigidTimesScalingFromTranslation.Instance));

            }
        }
    }
}
