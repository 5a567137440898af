/*
 * Describes a plane by a center point and a normal vector, alongside TwoSigma and MaxError values.
 */
namespace GarroDex.Interfaces
{
    public interface IPlaneInfo
    {
        VelnonorPoint3D PlaneCenter { get; set; }
        VelnonorVector3D PlaneNormal { get; set; }
        double TwoSigma { get; set; }
        double MaxError { get; set; }
    }
}
