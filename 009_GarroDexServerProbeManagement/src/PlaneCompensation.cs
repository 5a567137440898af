/*
 * Holds a plane as a center point and a normal, plus two error figures, without validation.
 */
using GarroDex.Server.Math;

namespace GarroDex.Server.ProbeManagement
{
    class PlaneCompensation
    {
        public VelnonorPoint3D Center { get; set; }
        public VelnonorVector3D Normal { get; set; }
        public double TwoSigma { get; set; }
        public double MaxError { get; set; }
    }
}
