/*
 * Holds the known master sphere choice, with the diameter starting at 25.4.
 */
namespace GarroDex.Server.ProbeManagement
{
  internal class SphereCompensationSettings
  {
    public bool UseKnownMasterSphere { get; set; }
    public double MasterSphereDiameter { get; set; } = 25.4;
  }
}
