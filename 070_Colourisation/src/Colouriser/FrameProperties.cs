/*
 * Per-frame values handed from the frame loop to FilterPoints: the frame's pose-list position, the
 * inverted world-to-camera matrix and the camera position.
 */
using Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>;

namespace Colourisation.Colouriser
{
    public class FrameProperties
    {
        public int FrameIndex { get; set; }
        public Matrix CameraTransformationInverted { get; set; }
        public double CameraTranslationX { get; set; }
        public double CameraTranslationY { get; set; }
        public double CameraTranslationZ { get; set; }
        public double ImageWidthAngularRatio { get; set; }
        public double ImageHeightAngularRatio { get; set; }
    }
}
