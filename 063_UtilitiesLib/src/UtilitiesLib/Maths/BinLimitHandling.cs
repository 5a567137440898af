/*
 * Options for values outside bin limits; HardLimit is the default value.
 */
namespace UtilitiesLib.Maths
{
    public enum BinLimitHandling
    {
        HardLimit,
        OutOfLimitCombined,
        OutOfLimitIndependent,
        Exclusive
    };
}
