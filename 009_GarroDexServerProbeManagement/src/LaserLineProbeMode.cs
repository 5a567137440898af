/*
 * Probe modes; Metrology is zero and the fallback for unmatched text.
 */
namespace GarroDex.Server.ProbeManagement
{

    public enum LaserLineProbeMode
    {
        Metrology,
        Color,
        GrayscaleLuminance,
        GrayscaleLuma
    }

}
