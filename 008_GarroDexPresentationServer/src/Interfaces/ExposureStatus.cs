/*
 * Exposure states, with Disabled first so that it is the zero default.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum ExposureStatus
    {
        Disabled, // 0
        Ok, // 1
        Overexposed, // 2
        Underexposed // 3
    }
}
