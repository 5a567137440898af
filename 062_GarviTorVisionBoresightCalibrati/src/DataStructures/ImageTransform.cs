/*
 * Builds an axis-angle transform from a pose's quaternion and translation, and uses it to map
 * points into the image's frame. Create returns null with an error message when any quaternion
 * component is missing. TransformPoint subtracts the translation and then rotates by the negated
 * quaternion angle.
 */
namespace GarviTor.Vision.BoresightCalibration.DataStructures
{
    using GarviTor.Spatial.DataStructures;
    using MathNet.Spatial.Euclidean;
    using MathNet.Spatial.Units;
    using System;

    public class ImageTransform
    {
        private Vector3D m_RotationAxis;
        private Angle m_RotationAngle;
        private Vector3D m_Translation;

        private ImageTransform(
            Vector3D rotationAxis,
            Angle rotationAngle,
            Vector3D translation)
        {
            m_RotationAxis = rotationAxis;
            m_RotationAngle = rotationAngle;
            m_Translation = translation;
        }

        public static ImageTransform Create(
            PoseData pose,
            out string errorMessage)
        {
            var rotationAxis = new Vector3D(0, 0, 1);
            var rotationAngle = Angle.FromRadians(0);
            
            if (!pose.QW.HasValue || !pose.QX.HasValue || !pose.QY.HasValue || !pose.QZ.HasValue)
            {
                errorMessage = "Quaternion not correctly defined for this image.";
                return null;
            }
            var quaternion = new Quaternion(
                pose.QW.Value, 
                pose.QX.Value,
                pose.QY.Value,
                pose.QZ.Value);

            // The identity quaternion has a zero vector part, so it skips the division by that
            // norm and keeps the default z axis with a zero angle.
            if (quaternion != new Quaternion(1,0,0,0))
            {
                rotationAxis = 
                    new Vector3D(quaternion.ImagX, quaternion.ImagY, quaternion.ImagZ) 
                    / quaternion.Vector.Norm;
                // This is the negated full rotation angle. For example, w = 0.7071 and |v| =
                // 0.7071 give atan2 = π/4 and an angle of −π/2.
                rotationAngle = Angle.FromRadians(
                    -2 * Math.Atan2(quaternion.Vector.Norm, quaternion.Real));
            }

            var translation = new Vector3D(pose.X, pose.Y, pose.Z);

            errorMessage = "";
            return new ImageTransform(
                rotationAxis, 
                rotationAngle, 
                translation);
        }

        public Vector3D TransformPoint(
            Vector3D originalPoint)
        {
            // The translation is removed before rotating, because rotating first would also rotate
            // the offset.
            return (originalPoint - m_Translation).Rotate(m_RotationAxis, m_RotationAngle);
        }
    }
}
