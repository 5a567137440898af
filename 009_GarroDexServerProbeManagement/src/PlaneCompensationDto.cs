using GarroDex.Server.Math;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// Result of the last plane compensation: a point on the plane, its normal and the error spread.
    /// </summary>
    public class PlaneCompensationDto
    {
        public VelnonorPoint3D Center { get; set; }
        public VelnonorVector3D Normal { get; set; }
        public double TwoSigma { get; set; }
        public double MaxError { get; set; }
    }
}
