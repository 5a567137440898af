/*
 * Point carrying a writable integer echo number.
 */
namespace PointsLib
{
    public interface IEchoNumberPoint
    {
        int EchoNumber { get; set; }
    }
}
