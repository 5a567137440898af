/*
 * Kinds of compensation; Unknown comes first, so it is the zero default.
 */
namespace GarroDex.Server.ProbeManagement
{

    public enum CompensationMethod
    {
        Unknown,
        Hole,
        Sphere,
        LaserLineProbePlane,
        LaserLineProbePlaneGuided,
        LaserLineProbeSphere
    }

}
