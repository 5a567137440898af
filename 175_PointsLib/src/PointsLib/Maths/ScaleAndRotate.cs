/*
 * Represents a scale-and-rotate transform, with no translation, as one quaternion: the
 * quaternion's magnitude is the scale factor and its normalised form (versor) is the rotation.
 * Apply normalises the quaternion, rotates the input, then multiplies by the magnitude.
 * Composition and the * operators multiply quaternions. The parametrisation exposes the four
 * coordinates in w, x, y, z order through FromVectorNd and ToVectorNd, and FromCors builds a
 * transform from the first two point correspondences.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Builders;
using MathsLib;
using Microsoft.FSharp.Collections;
using PointsLib.Maths;

namespace PointsLib.Maths
{
    /// <summary>
    /// A combined scale and rotate transform that preforms scaling followed by rotation.
    /// </summary>
    [Serializable]
    public partial class ScaleAndRotate
    {
        /// <summary>
        /// Holds both parts of the transform at once, e.g. (2,0,0,0) means scale 2 with no
        /// rotation; a zero quaternion has no versor to rotate with.
        /// </summary>
        internal Quaternion quaternion;

        public Quaternion Rotation => quaternion.Versor();
        /// <summary>
        /// Example: quaternion (0,2,0,0) has SqMagnitude 4, so the scale factor is 2.
        /// </summary>
        public double ScaleFactor => Math.Sqrt(quaternion.SqMagnitude());
        internal Quaternion Quaternion => quaternion;

        public Vector3d Apply(Vector3d vector)
        {
            double size = Math.Sqrt(quaternion.SqMagnitude());
            // The rotation uses the normalised quaternion, so the magnitude scales the result only
            // once, in the next line.
            Vector3d rotatedVectorOfUnitLength = quaternion.Versor().Rotate(vector);
            return rotatedVectorOfUnitLength * size; 
        }

        public I3DCoordinate Apply(I3DCoordinate point)
        {
            double size = Math.Sqrt(quaternion.SqMagnitude());
            // Same steps as the vector overload, but the coordinate is first read as a vector and
            // the result is wrapped in a new Point3D.
            Vector3d rotatedVectorOfUnitLength = quaternion.Versor().Rotate(point.AsVector3d());
            Vector3d rotAndScale = rotatedVectorOfUnitLength * size;
            return new Point3D(rotAndScale);
        }

        /// <summary>
        /// Composes this transform with other.
        /// </summary>
        /// <param name="other"></param>
        /// <returns>the composed scale and rotate</returns>
        public ScaleAndRotate Compose(ScaleAndRotate other)
        {
            // Gives the same product as operator *(first, second) with this as first; the order
            // matters because quaternion multiplication does not commute.
            return new ScaleAndRotate(quaternion.Multiply(other.quaternion));
        }

        public RealMatrix To3x3Matrix()
        {
            var sAR = this;
            // Each column is the image of a basis vector, so multiplying this matrix by a column
            // vector matches Apply.
            return RealMatrix.FromColumnVectors(new[] { sAR.Apply(Vector3d.Xhat), sAR.Apply(Vector3d.Yhat), sAR.Apply(Vector3d.Zhat) });
        }
        public RealMatrix To4x4Matrix()
        {
            var sAR = this;
            // The first three columns come from ToHomogeneousArray for each basis vector; the last
            // column (0,0,0,1) leaves the translation part zero.
            return RealMatrix.FromColumnVectors(new[] { ScaleAndRotateFunctions.ToHomogeneousArray(sAR, Vector3d.Xhat), ScaleAndRotateFunctions.ToHomogeneousArray(sAR, Vector3d.Yhat), ScaleAndRotateFunctions.ToHomogeneousArray(sAR, Vector3d.Zhat),
                    new double[] { 0.0, 0.0, 0.0, 1.0 } });
        }

        public static ScaleAndRotate operator *(ScaleAndRotate first, ScaleAndRotate second)
        {
            return new ScaleAndRotate(first.quaternion.Multiply(second.quaternion));
        }
        public static ScaleAndRotate operator *(double lambda, ScaleAndRotate sAR)
        {
            // Scales the quaternion's magnitude by |lambda|, so the scale factor is multiplied by
            // |lambda|; e.g. lambda 3 on scale 2 gives scale 6.
            return new ScaleAndRotate(lambda * sAR.quaternion);
        }
        public static ScaleAndRotate operator *(Quaternion q, ScaleAndRotate sAR)
        {
            // q is normalised first, so only its rotation is composed and its magnitude does not
            // change the scale.
            return new ScaleAndRotate(q.Versor().Multiply(sAR.quaternion));
        }
        /// <summary>
        /// The Identity
        /// </summary>
        public static ScaleAndRotate Id => new ScaleAndRotate(new Quaternion(1.0, 0.0, 0.0, 0.0));

        /// <summary>
        /// quaternion parametrized by 4 coords
        /// </summary>
        /// <param name="quaternionCoords"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        internal static ScaleAndRotate FromVectorNd(VectorNd quaternionCoords)
        {
            // Exactly four coordinates are accepted, read as w, x, y, z, which is the order
            // ToVectorNd writes.
            switch (quaternionCoords.Count)
            {
                case 4:
                    var w = quaternionCoords[0];
                    var x = quaternionCoords[1];
                    var y = quaternionCoords[2];
                    var z = quaternionCoords[3];
                    return new ScaleAndRotate(new Quaternion(w, x, y, z));
                default: throw new ArgumentException("The length of quaternionCoords must be 4");
            }
        }

        internal static VectorNd ToVectorNd(ScaleAndRotate trans)
        {
            // Writes w, x, y, z, so FromVectorNd(ToVectorNd(t)) rebuilds the same quaternion.
            return new VectorNd(new double[4] { trans.quaternion.W, trans.quaternion.X, trans.quaternion.Y, trans.quaternion.Z });
        }

        internal static ScaleAndRotate FromCors(IEnumerable<Tuple<I3DCoordinate, I3DCoordinate>> atLeast2Cors)
        {
            // Only the first two correspondences are taken; any further ones are ignored.
            var cors = SeqModule.ToList(SeqModule.Truncate(2, atLeast2Cors));
            // Checks that the list is non-empty; the inner check then requires a second element,
            // and fewer than two pairs fall through to the exception.
            if (cors.TailOrNull != null)
            {
                var occ = cors;
                if (occ.TailOrNull.TailOrNull != null)
                {
                    var occ1 = occ.TailOrNull;
                    // The first pair is unpacked as (source1, target1) and the second as (source2,
                    // target2).
                    var (source1, target1) = occ.HeadOrDefault;
                    var (source2, target2) = occ1.HeadOrDefault;
                    // Gives the ratio of the two vectors' lengths, e.g. |source1| = 2 and
                    // |target1| = 4 gives 2; a zero-length source1 gives a division by zero.
                    var size = target1.AsVector3d().Magnitude / source1.AsVector3d().Magnitude;
                    // FromVectors receives both source vectors first, then both target vectors.
                    var rot = Quaternion.FromVectors(source1.AsVector3d(), source2.AsVector3d(), target1.AsVector3d(), target2.AsVector3d());
                    // Multiplying the rotation by size stores the scale in the quaternion's
                    // magnitude, which Apply and ScaleFactor read back.
                    return new ScaleAndRotate(size*rot);
                }
            }
            throw new ArgumentException("You need at least 2 correspondences to make a Scale and Rotate");
        }


        /// <summary>
        /// Each access builds a new instance; the composer and the mover both use operator * on two
        /// transforms, and the count of 4 matches FromVectorNd and ToVectorNd.
        /// </summary>
        public static ParametrizedPointTransformType<ScaleAndRotate> Parametrisation => new ParametrizedPointTransformType<ScaleAndRotate>
            (fromParams: FromVectorNd, identity: Id, toParams: ToVectorNd, paramiterCount: 4, 
                composer: (x,y) => x*y, mover: (x,y) => x*y, fromCors: FromCors);
    }

}
