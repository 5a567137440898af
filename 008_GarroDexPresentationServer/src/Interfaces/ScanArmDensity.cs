/*
 * Density fractions from full down to one sixteenth, shown as text by
 * ScanArmDensityToStringConverter.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum ScanArmDensity
    {
        One,
        OneHalf,
        OneFourth,
        OneEighth,
        OneSixteenth
    }
}
