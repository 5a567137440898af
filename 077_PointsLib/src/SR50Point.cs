/*
 * 3D scanner point built on MonitoringPoint3D; it sets Intensity together with echo and scan line
 * numbers. Every constructor chains down to the Vector3d one, and the parameterless constructor
 * places the point at the origin. The clone methods copy intensity, echo and scan line, and
 * DeepCloneAt takes only X, Y and Z from the given coordinate.
 */
using MathsLib;
using PointsLib.Monitoring;
using PointsLib.Rendering;

namespace PointsLib
{
    public class SR50Point
        : MonitoringPoint3D
        , ISICKScannerPoint3D
    {
        public SR50Point(Vector3d point, byte intensity, int echoNumber, int scanLineNumber) : this(point)
        {
            Intensity = intensity;
            EchoNumber = echoNumber;
            ScanLineNumber = scanLineNumber;
        }

        public SR50Point(double x, double y, double z, byte intensity, int echoNumber, int scanLineNumber) : this(x, y, z)
        {
            Intensity = intensity;
            EchoNumber = echoNumber;
            ScanLineNumber = scanLineNumber;
        }

        public SR50Point(double x, double y, double z) : this(new Vector3d(x, y, z)) { }

        public SR50Point(Vector3d vector) : base(vector) { }

        public SR50Point() : this(0.0, 0.0, 0.0) { }

        public int EchoNumber { get; set; }

        public int ScanLineNumber { get; set; }
        
        /// <summary>
        /// Explicit interface implementations, so these can only be called through an
        /// ISICKScannerPoint3D-typed clone interface reference.
        /// </summary>
        ISICKScannerPoint3D IDeepCloneable3DCoordinate<ISICKScannerPoint3D>.DeepCloneAt(I3DCoordinate coord) => new SR50Point(coord.X, coord.Y, coord.Z, Intensity, EchoNumber, ScanLineNumber);
        ISICKScannerPoint3D IDeepCloneable<ISICKScannerPoint3D>.DeepClone() => new SR50Point(X, Y, Z, Intensity, EchoNumber, ScanLineNumber);
    }
}
