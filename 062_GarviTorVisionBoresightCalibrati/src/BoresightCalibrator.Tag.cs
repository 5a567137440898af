/*
 * Projects a fixed set of reflector centres into a chosen panorama image, so a reflector-based
 * calibration can be checked pixel by pixel. The constructor stores the reflector centres and the
 * angle-to-pixel scaling. InitialiseForTagAndReflectorCalibration must run first so that the image
 * poses are loaded. GetReflectorPointsInImage then moves each centre into that image's frame and
 * converts it to pixel coordinates.
 */
using System.Collections.Generic;
using GarviTor.Connect.Viewer;
using MathNet.Spatial.Euclidean;
using GarviTor.Vision.BoresightCalibration.DataStructures;
using GarviTor.Utilities.Collections;

namespace GarviTor.Vision.BoresightCalibration
{
    public partial class BoresightCalibrator
    {
        /// <summary>
        /// Chains to the pose-file-only constructor, so no data sets or progress callback are set
        /// and Calibrate on such an instance fails its minimum-points check.
        /// </summary>
        public BoresightCalibrator(string imagePoseFile, List<Vector3D> reflectorCentres, 
            double horizontalPixelsPerRadian, double verticalPixelsPerRadian,
            double horizontalAngleShiftRadians, double verticalAngleShiftRadians) : this(imagePoseFile)
        {
            m_ReflectorCentres = reflectorCentres;
            m_HorizontalPixelsPerRadian = horizontalPixelsPerRadian;
            m_VerticalPixelsPerRadian = verticalPixelsPerRadian;
            m_HorizontalAngleShiftRadians = horizontalAngleShiftRadians;
            m_VerticalAngleShiftRadians = verticalAngleShiftRadians;
        }


        public bool InitialiseForTagAndReflectorCalibration(out string errorMessage)
        {
            // Check reflectors are found
            if (m_ReflectorCentres.IsNullOrEmpty())
            {
                errorMessage = "No reflectors provided for system calibration.";
                return false;
            }

            // The reflector check comes first, so the pose file is not read when no reflector
            // centres were given.
            if (!ParseImagePoses(out errorMessage))
                return false;

            return true;
        }

        public bool GetReflectorPointsInImage(string imageName, out List<Point2D> reflectorCentrePixels, out string errorMessage)
        {
            reflectorCentrePixels = null;

            if (!GetImageTransform(imageName, out ImageTransform transform, out errorMessage))
                return false;

            // A name that matches no pose still succeeds in GetImageTransform, but with a null
            // transform; here that gives false with an empty error message and a null list.
            if (transform == null)
                return false;

            reflectorCentrePixels = new List<Point2D>();
            // The pixel list keeps the order of m_ReflectorCentres.
            foreach (var reflectorCentre in m_ReflectorCentres)
            {
                Vector3D reflectorInImage = transform.TransformPoint(reflectorCentre);
                reflectorCentrePixels.Add(Project3DPointToPixels(reflectorInImage));
            }

            return true;
        }


        /// <summary>
        /// Example: the point (1,1,0) has a horizontal angle of π/4 ≈ 0.785 and a vertical angle of
        /// 0. With a horizontal shift of π and 1000 px/rad, xPixel = (3.1416 − 0.7854) × 1000 ≈
        /// 2356.2. A larger angle gives a smaller pixel value.
        /// </summary>
        private Point2D Project3DPointToPixels(Vector3D threeDPoint)
        {
            double horizontalAngle = System.Math.Atan2(threeDPoint.Y, threeDPoint.X);
            // The horizontal range in the XY plane, so the vertical angle is the elevation above
            // that plane.
            double partialSum = System.Math.Sqrt((threeDPoint.X * threeDPoint.X) + (threeDPoint.Y * threeDPoint.Y));
            double verticalAngle = System.Math.Atan2(threeDPoint.Z, partialSum);

            double xPixel = (m_HorizontalAngleShiftRadians - horizontalAngle) * m_HorizontalPixelsPerRadian;
            double yPixel = (m_VerticalAngleShiftRadians - verticalAngle) * m_VerticalPixelsPerRadian;

            return new Point2D(xPixel, yPixel);
        }
        
    }
}
