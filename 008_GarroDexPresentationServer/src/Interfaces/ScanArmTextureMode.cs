/*
 * Texture setting: off, on, or grayscale, with Disabled as the zero default.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum ScanArmTextureMode
    {
        Disabled,
        Enabled,
        Grayscale
    }
}
