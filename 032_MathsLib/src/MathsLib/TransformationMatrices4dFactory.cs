/*
 * Builds 4x4 transformation matrices. The rotation is assembled from three single-axis rotations,
 * and the translation is delegated unchanged.
 */
namespace MathsLib
{
    public static class TransformationMatrices4dFactory
    {
        public static RealMatrix CreateZYXRotation(Angle yaw, Angle pitch, Angle roll)
        {
            var rz = TransformationMatrices4d.createRoatationAboutZ(yaw);
            var ry = TransformationMatrices4d.createRoatationAboutY(pitch);
            // The product is formed as (Rz·Ry)·Rx. Matrix multiplication does not commute, so
            // reordering these steps gives a different rotation.
            var rzRy = new RealMatrix(RealMatrixOps.multiplyMatrix(rz.matrix, ry.matrix));
            var rx = TransformationMatrices4d.createRoatationAboutX(roll);
            return new RealMatrix(RealMatrixOps.multiplyMatrix(rzRy.matrix, rx.matrix));
        }

        /// <summary>
        /// The 4x4 matrix that moves column vectors (x, y, z, 1) by translation.
        /// </summary>
        public static RealMatrix CreateTranslationMatix(Vector3d translation)
        {
            return TransformationMatrices4d.createTranslation(translation);
        }
    }
}
