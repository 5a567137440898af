/*
 * Deep-cloneable planar coordinate that can also clone itself at another given coordinate.
 */
namespace PointsLib
{
    public interface IDeepCloneable2DCoordinate<out T> : IDeepCloneable<T>, I2DCoordinate
    {
        T DeepCloneAt(I2DCoordinate coord);
    }
}
