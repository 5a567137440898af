/*
 * Ordinal n stands for 1/2^n, so OneFourth = 2 means 1/4.
 */
namespace GarroDex.Server.ProbeManagement
{

    public enum ScanArmRate
    {
        One = 0,
        OneHalf = 1,
        OneFourth = 2,
        OneEighth = 3,
        OneSixteenth = 4
    }

}
