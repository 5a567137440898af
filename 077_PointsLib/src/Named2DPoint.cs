/*
 * Internal 2D point whose name is set once at construction.
 */
namespace PointsLib
{
    class Named2DPoint : PointXY, INamed2DPoint
    {
        public string Name { get; private set; }
        public Named2DPoint(double x, double y, string name) : base(x, y)
        {
            Name = name;
        }
    }
}
