/*
 * Colour channel contracts for points: planar points have red, green and blue bytes, while 3D
 * geo-referenced points add an alpha byte.
 */
using PointsLib.Navigation;

namespace PointsLib.Rendering
{
    public interface IColourable2DPoint : I2DCoordinate
    {
        byte Red { get; set; }
        byte Green { get; set; }
        byte Blue { get; set; }
    }
    public interface IColourable3DPoint : I3DCoordinate, IGeoCoordinate
    {
        byte Red { get; set; }
        byte Green { get; set; }
        byte Blue { get; set; }
        byte Alpha { get; set; }
    }
}
