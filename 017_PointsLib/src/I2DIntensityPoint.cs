/*
 * Planar coordinate carrying a writable one-byte intensity, so its values range from 0 to 255.
 */
namespace PointsLib
{
    public interface I2DIntensityPoint : I2DCoordinate
    {
        byte Intensity { get; set; }
    }
}
