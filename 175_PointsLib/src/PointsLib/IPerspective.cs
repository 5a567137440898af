/*
 * Contract for projecting a 3D coordinate onto a 2D coordinate.
 */
namespace PointsLib
{
    public interface IPerspective
    {
        I2DCoordinate Project(I3DCoordinate point);
    }
}
