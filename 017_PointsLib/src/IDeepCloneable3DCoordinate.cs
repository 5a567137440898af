/*
 * Deep-cloneable 3D coordinate that can also clone itself at another given coordinate.
 */
using PointsLib.Navigation;

namespace PointsLib
{
    public interface IDeepCloneable3DCoordinate<out T> : IDeepCloneable<T>, I3DCoordinate, IGeoCoordinate
    {
        T DeepCloneAt(I3DCoordinate coord);
    }
}
