/*
 * Serializable 2D coordinate with its x and y held as internal doubles.
 */
namespace PointsLib
{
    [System.Serializable]
    public partial class Point2D : I2DCoordinate
    {
        internal double x;
        internal double y;
    }
}
