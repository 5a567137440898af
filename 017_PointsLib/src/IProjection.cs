/*
 * Planar point set of type U that maps points to and from 3D points of type T.
 */
namespace PointsLib
{
    public interface IProjection<U, T> : I2DPointSet<U> where U : I2DCoordinate where T : I3DCoordinate
    {
        U Corresponding2DPoint(T coord);
        T Corresponding3DPoint(U point);
        U TransformPoint(T point);
    }
}
