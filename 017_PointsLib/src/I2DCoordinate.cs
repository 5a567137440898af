/*
 * Planar coordinate readable in Cartesian form as X and Y, or in polar form as R and Phi.
 */
using MathsLib;

namespace PointsLib
{
    public interface I2DCoordinate
    {
        double X { get; }
        double Y { get; }
        double R { get; }
        Angle Phi { get; }
    }
}
