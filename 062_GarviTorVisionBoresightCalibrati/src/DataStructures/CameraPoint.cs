/*
 * Turns a pixel position in the stitched image into a unit direction vector tagged with its image
 * index, and lets that direction be scaled into a 3D point. The public constructor converts pixels
 * to a direction using the stitched image constants. The scalar operators build new instances
 * through the private constructor and keep the image index.
 */
namespace GarviTor.Vision.BoresightCalibration.DataStructures
{
    using GarviTor.Spatial.Transformations;
    using MathNet.Spatial.Euclidean;
    using static GarviTor.Vision.VisionSystemConstants;

    public class CameraPoint
    {
        public int ImageIndex { get; private set; }
        public Vector3D Position { get; set; }

        private CameraPoint(
            int imageIndex,
            Vector3D position)
        {
            ImageIndex = imageIndex;
            Position = position;
        }

        public CameraPoint(
            int imageIndex,
            double xPixel,
            double yPixel)
        {
            ImageIndex = imageIndex;
            Position = GetCameraPointInCartesianCoordinates(xPixel, yPixel);
        }

        /// <summary>
        /// Returns a new CameraPoint and leaves the operand unchanged.
        /// </summary>
        public static CameraPoint operator *(double scalar, CameraPoint cameraPoint)
        {
            return new CameraPoint(cameraPoint.ImageIndex, scalar * cameraPoint.Position);
        }

        public static CameraPoint operator *(CameraPoint cameraPoint, double scalar)
        {
            return scalar * cameraPoint;
        }

        public static CameraPoint operator /(CameraPoint cameraPoint, double scalar)
        {
            // Division multiplies by the reciprocal, so dividing by 4 scales the position by 0.25.
            return (1 / scalar) * cameraPoint;
        }

        private Vector3D GetCameraPointInCartesianCoordinates(
            double xPixel,
            double yPixel)
        {
            return GetCameraPointInCartesianCoordinates(
                xPixel,
                yPixel,
                StitchedImageWidthInPixels,
                StitchedImageHeightInPixels,
                StitchedImageWidthInRadians,
                StitchedImageHeightInRadians);
        }

        /// <summary>
        /// Converts pixels to spherical angles, then back to Cartesian at radius 1. The final
        /// division by Length makes the result unit length even if the conversion does not give
        /// exactly 1.
        /// </summary>
        private Vector3D GetCameraPointInCartesianCoordinates(
            double xPixel,
            double yPixel,
            int widthInPixels,
            int heightInPixels,
            double widthInRadians,
            double heightInRadians)
        {
            SphericalCoordinates.CartesianToSphericalCoordinates(
                    xPixel,
                    yPixel,
                    widthInPixels,
                    heightInPixels,
                    widthInRadians,
                    heightInRadians,
                    out var sphericalTheta,
                    out var sphericalR);
            SphericalCoordinates.SphericalToCartesianCoordinates(
                    1,
                    sphericalTheta,
                    sphericalR,
                out var x,
                out var y,
                out var z);

            var position = new Vector3D(x, y, z);
            return position / position.Length;
        }
    }
}
