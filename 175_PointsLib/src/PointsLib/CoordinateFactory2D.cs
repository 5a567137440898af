namespace PointsLib
{
    /// <summary>
    /// Creates plain 2-D coordinates (Point2D).
    /// </summary>
    public static class CoordinateFactory2D
    {
        public static I2DCoordinate make2DCoordinate(double x, double y) => new Point2D(x, y);
    }
}
