/*
 * Five scan rate steps, from One down to OneSixteenth, matching the density names.
 */
namespace GarroDex.Presentation.Interfaces
{
    public enum LlpScanRates
    {
        One,
        OneHalf,
        OneFourth,
        OneEighth,
        OneSixteenth
    }
}
