/*
 * Holds whether a known master sphere is used, and its diameter.
 */
namespace GarroDex.Server.ProbeManagement
{
    public class KnownMasterSphereDto
    {
        public bool UseKnownMasterSphere { get; set; }
        public double MasterSphereDiameter { get; set; }
    }
}
