/*
 * Chooses whether range bounds count as inside the range.
 */
namespace Utilities.Maths
{
    public enum RangeEqualityType
    {
        Inclusive,
        Exclusive
    }
}
