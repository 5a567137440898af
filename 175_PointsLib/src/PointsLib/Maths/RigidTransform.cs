using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;


namespace PointsLib.Maths
{
    /// <summary>
    /// The represenatation of a full 6 DoF rigid transformation (translation + versor form rotation).
    /// </summary>
    [Serializable]
    public partial class RigidTransform
    {
        internal Vector3d translation;

        internal Quaternion rotation;


        /// <summary>
        /// Apply the transformation to a vector, outputs a new vector3d
        /// </summary>
        public Vector3d Apply(Vector3d vec)
        {
            // Rotation is applied before translation, so a transform built from (q, t) maps v to
            // q·v·q⁻¹ + t.
            return rotation.Rotate(vec) + translation;
        }

        /// <summary>
        /// Apply the transformation to a coordinate, outputs a new Point3D
        /// </summary>
        public I3DCoordinate Apply(I3DCoordinate point)
        {
            // The result is always a new Point3D, whatever concrete coordinate type was passed in.
            var vec = point.AsVector3d();
            Vector3d then = this.Apply(vec);
            return new Point3D(then);
        }

        /// <summary>
        /// The translation.
        /// </summary>
        public Vector3d Translation => translation;

        /// <summary>
        /// The versor form rotation. May be different from input if the input was not a rotation versor.
        /// </summary>
        public Quaternion Rotation => rotation.Versor();

        /// <summary>
        /// Compose this affine transformation with another.
        /// Notes that this does not commute.
        /// </summary>
        public RigidTransform Compose(RigidTransform other)
        {
            // This applies other first and then this: R = R1·R2 and t = t1 + R1(t2). Both
            // rotations are normalised here, so a stored rotation that is not unit length does not
            // scale the result.
            return new RigidTransform(rotation.Versor().Multiply(other.rotation.Versor()),
                translation + rotation.Versor().Rotate(other.translation));
        }

        /// <summary>
        /// Invert this affine transformation
        /// </summary>
        public RigidTransform Inverse()
        {
            // The inverse of (R, t) is (R⁻¹, −R⁻¹t). The translation is undone first and then the
            // inverse rotation is applied, because Compose applies its right operand first.
            return CreateRotation(rotation.Versor().Inverse()) * CreateTranslation(-translation);
        }

        /// <summary>
        /// Transforms RigidTransform to (rotation + translation) matrix
        /// </summary>
        public RealMatrix ToMatrix()
        {
            // Each rotated basis vector becomes one column of the 3×3 rotation block. The stored
            // rotation is used without Versor, unlike Compose and Inverse.
            var rot = new List<Vector3d> { Vector3d.Xhat, Vector3d.Yhat, Vector3d.Zhat }
                .Select(x => rotation.Rotate(x)).ToList();

            // A homogeneous 1 in the last row makes the fourth column act as the translation.
            double[] transl = { translation.X, translation.Y, translation.Z, 1 };

            // Rotation columns get a trailing 0, so the bottom row is (0, 0, 0, 1).
            var columVectors = rot.Select(x => new[] { x.X, x.Y, x.Z, 0 })
                .Append(transl).ToList();
            return RealMatrix.FromColumnVectors(columVectors);
        }

        /// <summary>
        /// Given two points with orientations produce the transformation taking the first to the second
        /// </summary>
        /// <param name="beforePoint">The beginning point</param>
        /// <param name="beforeDirection0">The beginning X orientation</param>
        /// <param name="beforeDirection1">The beginning Y orientation</param>
        /// <param name="afterPoint">The ending point</param>
        /// <param name="afterDirection0">Transform X direction</param>
        /// <param name="afterDirection1">Transform Y direciton</param>
        public static RigidTransform FromPointsWithOrientations(I3DCoordinate beforePoint,
            Vector3d beforeDirection0, Vector3d beforeDirection1,
            I3DCoordinate afterPoint, Vector3d afterDirection0, Vector3d afterDirection1)
        {
            // This maps the standard frame (X, Y at the origin) onto the "before" frame, and the
            // inverse takes the "before" frame back to the standard frame.
            var firstRotationInv = new RigidTransform(Quaternion.FromVectors(Vector3d.Xhat, Vector3d.Yhat, beforeDirection0, beforeDirection1),
                beforePoint.AsVector3d()).Inverse();
            var secondTransform = new RigidTransform(Quaternion.FromVectors(Vector3d.Xhat, Vector3d.Yhat, afterDirection0, afterDirection1),
                afterPoint.AsVector3d());
            // The inverse is applied first (right operand), then the standard frame is carried
            // onto the "after" frame.
            return secondTransform * firstRotationInv;
        }

        /// <summary>
        /// Create a RigidTransform (from member placement?). Recommend performing any normalisation before passing in the arguments.
        /// </summary>
        /// <param name="vec">Must be normalised</param>
        /// <param name="q">must be normalised</param>
        public static RigidTransform Create(Vector3d vec, Quaternion q) => new RigidTransform(q, vec);

        /// <summary>
        /// Create a RigidTransform that's just a translation
        /// </summary>
        public static RigidTransform CreateTranslation(Vector3d vec) => new RigidTransform(new Quaternion(1, 0, 0, 0), vec);

        /// <summary>
        /// Create a rigid transform that's just a rotation.
        /// </summary>
        /// <param name="q">Must be normalised and hence a member of the 3-sphere</param>
        public static RigidTransform CreateRotation(Quaternion q) => new RigidTransform(q, Vector3d.Zero);

        /// <summary>
        /// Create a rotation that rotates around given point.
        /// </summary>
        public static RigidTransform CreateRotationAboutPoint(I3DCoordinate point, Quaternion q)
        {
            // Applied right to left, this moves the point to the origin, rotates, then moves the
            // point back, so the point itself stays fixed.
            return CreateTranslation(point.AsVector3d()) *
                   CreateRotation(q) *
                   CreateTranslation(-point.AsVector3d());
        }

        /// <summary>
        /// Invert this transformation
        ///   transform must not be singular
        /// </summary>
        public static RigidTransform Invert(RigidTransform transform)
        {
            return transform.Inverse();
        }

        /// <summary>
        /// An identity
        /// </summary>
        public static RigidTransform Id
        {
            // A fresh instance is built on every access.
            get
            {
                var zero = Vector3d.Zero;
                return new RigidTransform(new Quaternion(1, 0, 0, 0), zero);
            }
        }

        /// <summary>
        /// Compose two RigidTransform 
        /// </summary>
        public static RigidTransform operator *(RigidTransform first, RigidTransform second)
        {
            return first.Compose(second);
        }

        /// <summary>
        /// Generate a translation + quaternion (without real component) from a 6 dimensional vectorN.
        /// </summary>
        /// <param name="quaternionXYZThenVectorXYZ">Must have first 3 components as the quaternion first component omitted (since we assume we have a norm 1 member of the multiplicative group),
        /// and last 3 components as the vector position components. The quaternion must be a member of the 3-sphere (ie real part 0!)</param>
        public static RigidTransform FromVectorN(VectorNd quaternionXYZThenVectorXYZ)
        {
            // Only a length of exactly 6 is accepted; any other length throws.
            switch (quaternionXYZThenVectorXYZ.Count - 6)
            {
                case 0:
                    var qx = quaternionXYZThenVectorXYZ[0];
                    var qy = quaternionXYZThenVectorXYZ[1];
                    var qz = quaternionXYZThenVectorXYZ[2];
                    // The real part is recovered as sqrt(1 − |xyz|²), so it is never negative. For
                    // example, (0.6, 0, 0) gives w = 0.8. If |xyz| > 1, the square root is of a
                    // negative number and gives NaN.
                    var quat = new Quaternion(Math.Sqrt(1 - (qx * qx + qy * qy + qz * qz)), qx, qy, qz);
                    var tx = quaternionXYZThenVectorXYZ[3];
                    var ty = quaternionXYZThenVectorXYZ[4];
                    var tz = quaternionXYZThenVectorXYZ[5];
                    var vec = new Vector3d(tx, ty, tz);
                    return new RigidTransform(quat, vec);
                default:
                    throw new ArgumentException($"The length of {nameof(quaternionXYZThenVectorXYZ)} must be 6");
            }
        }

        internal static VectorNd ToVectorN(RigidTransform trans)
        {
            // Only the vector part of the normalised rotation is written out. FromVectorN rebuilds
            // w as non-negative, so a versor with w < 0 is negated first; q and -q give the same
            // rotation.
            var versor = trans.rotation.Versor();
            var sign = versor.W < 0 ? -1.0 : 1.0;
            return new VectorNd(new double[]
            {
                sign * versor.X, sign * versor.Y, sign * versor.Z, 
                trans.translation.X, trans.translation.Y, trans.translation.Z
            });
        }

        internal static RigidTransform FromCors(IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>> atLeast3Cors)
        {
            // At most the first 3 pairs are read; any further pairs are ignored.
            var firstTwoCorreScrag = SeqModule.ToList(SeqModule.Truncate(3, atLeast3Cors));
            // Both checks require a third list node, so exactly three pairs must be present.
            if (firstTwoCorreScrag.TailOrNull?.TailOrNull != null &&
                firstTwoCorreScrag.TailOrNull.TailOrNull?.TailOrNull != null)
            {
                (I3DCoordinate before, I3DCoordinate after) =firstTwoCorreScrag.HeadOrDefault;
                (I3DCoordinate first, I3DCoordinate second) = firstTwoCorreScrag.TailOrNull.HeadOrDefault;
                (I3DCoordinate third, I3DCoordinate fourth) = firstTwoCorreScrag.TailOrNull.TailOrNull.HeadOrDefault;


                // The first pair supplies the origins. The directions to the second and third
                // pairs' points form the X and Y reference directions, on each side independently.
                return 
                    RigidTransform.FromPointsWithOrientations(before, CoordinateExtensionsFSharp.DisplacementToPoint(before, first), 
                        CoordinateExtensionsFSharp.DisplacementToPoint(before, third), after, 
                        CoordinateExtensionsFSharp.DisplacementToPoint(after, second), 
                        CoordinateExtensionsFSharp.DisplacementToPoint(after, fourth));
            }
            else
            {
                throw new ArgumentException("You need at least 3 correspondences to make a Rigid Transform");
            }
        }

        /// <summary>
        /// Generates a PointTransformation parametrisation of a 6D rigid transformation. Uses a Quaternion.
        /// </summary>
        public static ParametrizedPointTransformType<RigidTransform> Parametrisation
        {
            get
            {
                return new ParametrizedPointTransformType<RigidTransform>(
                    FuncConvert.FromFunc<RigidTransform, I3DCoordinate, I3DCoordinate>((trans, point) => trans.Apply(point)),
                    Id,
                    FuncConvert.FromFunc<RigidTransform, RigidTransform, RigidTransform>((first, second) => first * second),
                    6,
                    FuncConvert.FromFunc<RigidTransform, VectorNd>(ToVectorN),
                    FuncConvert.FromFunc<VectorNd, RigidTransform>(FromVectorN),
                    FuncConvert.FromFunc<IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>>, RigidTransform>(FromCors),
                    FSharpOption<FSharpFunc<Vector3d, RigidTransform>>.Some(
                        FuncConvert.FromFunc<Vector3d, RigidTransform>(CreateTranslation)));
            }
        }
    }
}
