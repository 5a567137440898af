/*
 * Whether a position is within range, or otherwise which side it leaves by.
 */
namespace GarroDex.Presentation.Server.Interfaces
{
    public enum RangeStatus
    {
        WithinRange,
        OutOfRangeLeft,
        OutOfRangeTop,
        OutOfRangeRight,
        OutOfRangeBottom
    }
}
