/*
 * Planar coordinate carrying a read-only name.
 */
namespace PointsLib
{
    public interface INamed2DPoint : I2DCoordinate
    {
        string Name { get; }
    }
}
