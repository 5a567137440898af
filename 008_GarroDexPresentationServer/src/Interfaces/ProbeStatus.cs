/*
 * Probe states, with Ok first so that it is the zero default.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum ProbeStatus
    {
        Ok,
        Detached,
        Broken,
        FlashNotInitialized
    }
}
