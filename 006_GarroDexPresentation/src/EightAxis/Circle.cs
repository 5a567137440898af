/*
 * Plain data holder for a circle in 3D space: a center point, a normal vector for its plane and a
 * radius, all exposed as public mutable fields.
 */
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.EightAxis
{
    public class Circle
    {
        public Vector3D Center;
        public Vector3D Normal;
        public double Radius;

        public Circle()
        {
            Center = new Vector3D();
            Normal = new Vector3D();
            Radius = 0.0;
        }

        public Circle(Vector3D point, Vector3D normal, double radius)
        {
            Center = point;
            Normal = normal;
            Radius = radius;
        }
    }
}
