/*
 * Kinds of probe; HardProbe comes first, so it is the zero default.
 */
namespace GarroDex.Server.ProbeManagement
{

    public enum ProbeType
    {
        HardProbe,
        IntelligentProbe,
        CustomProbe,
        TouchProbe,
        SensorProbe,
        SmrProbe,
        LaserLineProbe
    }

}
