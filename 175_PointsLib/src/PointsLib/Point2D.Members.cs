using MathsLib;

namespace PointsLib
{
    // The constructor and coordinate members of Point2D (its fields are in Point2D.cs).
    public partial class Point2D
    {
        public Point2D(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point2D Create(double x, double y) => new Point2D(x, y);

        public double X => x;
        public double Y => y;
        public double R => System.Math.Sqrt(x * x + y * y);
        public Angle Phi => Angle.CreateFromRadians(System.Math.Atan2(y, x));
    }
}
