/*
 * Point carrying a writable one-byte tag ranging from 0 to 255.
 */
namespace PointsLib
{
    public interface IByteTaggedPoint
    {
        byte Tag { get; set; }
    }
}
