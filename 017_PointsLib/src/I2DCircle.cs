/*
 * Circle in the plane with centre, radius and squared radius, and a point containment test.
 */
namespace PointsLib
{
    public interface I2DCircle
    {
        I2DCoordinate Centre { get; }
        double SquareRadius { get; }
        double Radius { get; }
        bool Contains(I2DCoordinate point);
    }
}
