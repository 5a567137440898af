/*
 * Ordinal n stands for 1/2^n, so OneEighth = 3 means 1/8.
 */
namespace GarroDex.Server.ProbeManagement
{

    public enum ScanArmDensity
    {
        One = 0,
        OneHalf = 1,
        OneFourth = 2,
        OneEighth = 3,
        OneSixteenth = 4
    }

}
