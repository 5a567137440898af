/*
 * Five scan density steps, from One down to OneSixteenth.
 */
namespace GarroDex.Presentation.Interfaces
{
    public enum LlpScanDensities
    {
        One,
        OneHalf,
        OneFourth,
        OneEighth,
        OneSixteenth
    }
}
