using System;

namespace GarviTor.ImageProcessing.Camera
{
    /// <summary>
    /// Maps equirectangular panorama pixels onto front or rear 180 degree fisheye images.
    /// </summary>
    public class FisheyeProjections
    {
        const double s_45Degrees = Math.PI / 4;

        /// <summary>
        /// Derives the approximate coordinates of an equivalent 180 degree fisheye camera image from an equirectangular image 
        /// </summary>
        /// <param name="panoX">x coordinate on the equirectangular image</param>
        /// <param name="panoY">y coordinate on the equirectangular image</param>
        /// <param name="pixelsPerLensRadius">Approximate number of pixels required to image a 180 degree fisheye camera frame</param>
        /// <param name="lens">Enum indicating whether it was a forward facing or a rearward facing lens</param>
        /// <param name="xOnFisheye">x coordinate found on the fisheye image</param>
        /// <param name="yOnFisheye">y coordinate found on the fisheye image</param>
        public static void GetFisheyeXYFromPano(double panoX, double panoY, int pixelsPerLensRadius,
            out ForwardRearCameraParameters.Lens lens, out double xOnFisheye, out double yOnFisheye)
        {
            // Integer division drops half a pixel for odd radii. With 1920 the half is 960, so the
            // forward lens covers panorama x 960 to 2880 and the rear lens wraps around the two
            // outer quarters.
            int halfPixelsPerLensRadius = pixelsPerLensRadius / 2;

            lens = ForwardRearCameraParameters.Lens.Forward;
            double xOnLens = panoX - halfPixelsPerLensRadius;
            double yOnLens = panoY;

            if (panoX < halfPixelsPerLensRadius)
            {
                lens = ForwardRearCameraParameters.Lens.Rearward;
                xOnLens = panoX + halfPixelsPerLensRadius;
            }
            else if (panoX > 3 * halfPixelsPerLensRadius)
            {
                lens = ForwardRearCameraParameters.Lens.Rearward;
                xOnLens = panoX - 3 * halfPixelsPerLensRadius;
            }


            // Ref: https://stackoverflow.com/questions/7089109/fisheye-coordinates-to-diagonal-coordinates
            xOnFisheye = xOnLens;
            yOnFisheye = yOnLens;

            double deltaX = Math.Abs(xOnLens - halfPixelsPerLensRadius);
            double deltaY = Math.Abs(yOnLens - halfPixelsPerLensRadius);

            // Points on the centre lines of the lens are left as they are, which also avoids
            // dividing by zero in the tangent.
            if (deltaX > 0 && deltaY > 0)
            {
                double xSign = 1; //sign of x_dist and y_dist
                double ySign = 1;

                if (xOnLens - halfPixelsPerLensRadius < 0)
                {
                    xSign = -1;
                }
                if (yOnLens - halfPixelsPerLensRadius < 0)
                {
                    ySign = -1;
                }

                double tangent = deltaY / deltaX;
                double angle = Math.Atan(tangent);
                double diagonal;
                
                // The diagonal factor is the distance from the centre to the square's edge along
                // this angle, divided by the half-width. At 45 degrees it is sqrt(2), so square
                // corners are drawn onto the circle.
                if (angle <= s_45Degrees)
                {
                    diagonal = Math.Sqrt(1 + tangent * tangent);
                }
                else
                {
                    diagonal = Math.Sqrt(1 + 1/(tangent * tangent));
                }

                double sourceDistance = Math.Sqrt(deltaX * deltaX + deltaY * deltaY) / diagonal;

                xOnFisheye = halfPixelsPerLensRadius + xSign * sourceDistance * Math.Cos(angle);
                yOnFisheye = halfPixelsPerLensRadius + ySign * sourceDistance * Math.Sin(angle);
            }
        }
    }
}
