/*
 * Unknown is 0, so an unset value reads as Unknown; the remaining members name hole, sphere and
 * laser-line methods.
 */
namespace GarroDex.Interfaces
{
    public enum ProbeCompensationMethod
    {
        Unknown,
        Hole,
        Sphere,
        LaserLineProbePlane,
        LaserLineProbePlaneGuided,
        LaserLineProbeSphere,
        VELNONOR_PROBE_COMP_TYPE_NONE
    }
}
