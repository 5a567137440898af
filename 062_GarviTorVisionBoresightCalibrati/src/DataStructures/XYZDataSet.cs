/*
 * Groups one scan point with every camera observation of it. AddCameraPoint appends a new unscaled
 * entry for each pixel hit, and each entry is scaled later on its own.
 */
namespace GarviTor.Vision.BoresightCalibration.DataStructures
{
    using MathNet.Spatial.Euclidean;
    using System.Collections.Generic;

    public class XYZDataSet
    {
        public Vector3D ScanPoint { get; private set; }
        /// <summary>
        /// Starts empty. Repeated image and pixel values are appended, not merged.
        /// </summary>
        public List<CameraAndScanPoint> CameraAndScanPoints { get; private set; }

        public XYZDataSet(Vector3D scanPoint)
        {
            ScanPoint = scanPoint;
            CameraAndScanPoints = new List<CameraAndScanPoint>();
        }

        public XYZDataSet(
            double scanPointX,
            double scanPointY,
            double scanPointZ) : this(new Vector3D(scanPointX, scanPointY, scanPointZ))
        { }

        public void AddCameraPoint(
            int imageIndex,
            double xPixel,
            double yPixel)
        {
            CameraAndScanPoints.Add(new CameraAndScanPoint(imageIndex, xPixel, yPixel));
        }
    }
}
