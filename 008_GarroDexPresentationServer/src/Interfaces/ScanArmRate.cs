/*
 * Rate fractions from 1/1 to 1/16, rendered as text by ScanArmRateToStringConverter.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum ScanArmRate
    {
        One,
        OneHalf,
        OneFourth,
        OneEighth,
        OneSixteenth
    }
}
