/*
 * Pairs one pixel observation with a scan point: the constructor stores the unit-length camera
 * ray, and CameraPoint stays null until AddScanPointAndScaleCameraPoint records the transformed
 * scan point and stretches that ray.
 */
namespace GarviTor.Vision.BoresightCalibration.DataStructures
{
    using MathNet.Spatial.Euclidean;

    public class CameraAndScanPoint
    {
        public CameraPoint UnscaledCameraPoint { get; set; } 
        public CameraPoint CameraPoint { get; set; }
        public Vector3D TransformedScanPoint { get; set; }
        public bool HasTransformedValue { get; private set; }

        public CameraAndScanPoint(
            int imageIndex, 
            double xPixel, 
            double yPixel)
        {
            UnscaledCameraPoint = new CameraPoint(imageIndex, xPixel, yPixel);
        }
        
        public void AddScanPointAndScaleCameraPoint(
            Vector3D transformedScanPoint)
        {
            HasTransformedValue = true;
            TransformedScanPoint = transformedScanPoint;
            // The unscaled position has unit length, so a scan point of length 5 gives a camera
            // point 5 units out along the same ray.
            CameraPoint = UnscaledCameraPoint * transformedScanPoint.Length;
        }
    }
}
