using System;

using PointsLib.Triangulations;
using MathsLib;

namespace PointsLib.Maths
{
    public class Interpolation
    {
        /// <summary>
        /// Simple linear inpterpolation between two values
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="delta">The difference between the interpolation distance (0.5) makes it inpterpolate half way between</param>
        /// <returns>An inpterpolated value between val1 and val2</returns>
        public static double LinearInterpSingle(double val1, double val2, double delta)
        {
            // A delta of 0 gives val1 and 1 gives val2. Values outside 0..1 extrapolate.
            return (val2 - val1) * delta + val1;
        }


        public static Angle LinearInterpSingle(Angle val1, Angle val2, double delta)
        {
            // Interpolates on the raw double value of each angle, with no wrap handling here.
            return (Angle)(((double)val2 - (double)val1) * delta + (double)val1);
        }

        /// <summary>
        /// Cubic spline inpterpolator
        /// </summary>
        /// <param name="x_m1"></param>
        /// <param name="x_0"></param>
        /// <param name="x_p1"></param>
        /// <param name="x_p2"></param>
        /// <param name="delta"></param>
        /// <returns>A cubic spline interpolated value</returns>
        public static double CubicInterpSingle(double x_m1, double x_0, double x_p1, double x_p2, double delta)
        {
            // These coefficients give x_0 at delta 0 and x_p1 at delta 1. The slopes come from the
            // outer neighbours, so delta should lie in 0..1.
            double a3 = -0.5 * x_m1 + 1.5 * x_0 - 1.5 * x_p1 + 0.5 * x_p2;
            double a2 = x_m1 - 2.5 * x_0 + 2.0 * x_p1 - 0.5 * x_p2;
            double a1 = -0.5 * x_m1 + 0.5 * x_p1;
            double a0 = x_0;


            // This evaluates the cubic in delta. For example, all four inputs equal to 5 give 5
            // for any delta.
            return a3 * delta * delta * delta + a2 * delta * delta + a1 * delta + a0;
        }

        public static Angle CubicInterpSingle(Angle x_m1, Angle x_0, Angle x_p1, Angle x_p2, double delta)
        {
            // Each scaled angle is cast to double before summing, so the result matches the double
            // overload.
            double a3 = (double)(-0.5 * x_m1) + (double)(1.5 * x_0) - (double)(1.5 * x_p1) + (double)(0.5 * x_p2);
            double a2 = (double)x_m1 - (double)(2.5 * x_0) + (double)(2.0 * x_p1) - (double)(0.5 * x_p2);
            double a1 = (double)(-0.5 * x_m1) + (double)(0.5 * x_p1);
            double a0 = (double)x_0;


            return (Angle)(a3 * delta * delta * delta + a2 * delta * delta + a1 * delta + a0);
        }

        /// <summary>
        /// Interpolates a volume value supplementing a triangle. That is: if the triangle is thought of as a flat plane in the arbitrary volume value direction,
        /// then the value for a point included in the triangle can be computed by the distance from its projection onto the traingle.
        /// </summary>
        /// <param name="triangle">Two dimentaional triangle. Must use <paramref name="projection"/> with the same projection as the triangle.</param>
        /// <param name="x">X coordinate of point to interpolate</param>
        /// <param name="y">Y coordinate of point to interpolate</param>
        /// <param name="projection">Projection used of triangle</param>
        /// <returns>The interpolated volume value</returns>
        public static double InterpolateRangeWithTriangle<T>(T triangle, double x, double y, IProjection<I2DCoordinate, I3DCoordinate> projection) where T : ITriangle
        {
            if (triangle == null)
                throw new ArgumentNullException("triangle");
            if (projection == null)
                throw new ArgumentNullException("projection");

            // The vertices are projected so the 2D query point and the triangle share one plane.
            I2DCoordinate vertex1_2d = projection.Corresponding2DPoint(triangle.Vertex1);
            I2DCoordinate vertex2_2d = projection.Corresponding2DPoint(triangle.Vertex2);
            I2DCoordinate vertex3_2d = projection.Corresponding2DPoint(triangle.Vertex3);

            //Side lengths
            double a = Math.Sqrt((vertex2_2d.X - vertex1_2d.X) * (vertex2_2d.X - vertex1_2d.X) + (vertex2_2d.Y - vertex1_2d.Y) * (vertex2_2d.Y - vertex1_2d.Y));
            double b = Math.Sqrt((vertex3_2d.X - vertex1_2d.X) * (vertex3_2d.X - vertex1_2d.X) + (vertex3_2d.Y - vertex1_2d.Y) * (vertex3_2d.Y - vertex1_2d.Y));
            double c = Math.Sqrt((vertex3_2d.X - vertex2_2d.X) * (vertex3_2d.X - vertex2_2d.X) + (vertex3_2d.Y - vertex2_2d.Y) * (vertex3_2d.Y - vertex2_2d.Y));

            //Side lengths using point
            double d = Math.Sqrt((x - vertex1_2d.X) * (x - vertex1_2d.X) + (y - vertex1_2d.Y) * (y - vertex1_2d.Y));
            double e = Math.Sqrt((x - vertex2_2d.X) * (x - vertex2_2d.X) + (y - vertex2_2d.Y) * (y - vertex2_2d.Y));
            double f = Math.Sqrt((x - vertex3_2d.X) * (x - vertex3_2d.X) + (y - vertex3_2d.Y) * (y - vertex3_2d.Y));

            //Areas of triangles using point
            double area1_x = 0.25 * Math.Sqrt((a + (d + e)) * (e - (a - d)) * (e + (a - d)) * (a + (d - e)));
            double area2_x = 0.25 * Math.Sqrt((b + (d + f)) * (f - (b - d)) * (f + (b - d)) * (b + (d - f)));
            double area3_x = 0.25 * Math.Sqrt((c + (e + f)) * (f - (c - e)) * (f + (c - e)) * (c + (e - f)));

            double summed_area_x = area3_x + area2_x + area1_x;

            // Each vertex is weighted by the area of the sub-triangle opposite it. For example, a
            // point on Vertex1 makes area3 the whole triangle and returns Vertex1.R.
            double interpolatedValue = triangle.Vertex1.R * area3_x / summed_area_x + triangle.Vertex2.R * area2_x / summed_area_x + triangle.Vertex3.R * area1_x / summed_area_x;

            // A degenerate triangle gives 0/0, or a negative product gives a square root of a
            // negative, which yields NaN. That case returns 0 instead.
            if (Double.IsNaN(interpolatedValue))
            {
                Console.WriteLine(interpolatedValue);
                return 0.0;
            }

            return interpolatedValue;
        }

        public static I3DCoordinate InterpolateCoordinateWithTriangle<T>(T triangle, I2DCoordinate p, IProjection<I2DCoordinate, I3DCoordinate> projection) where T : ITriangle
        {
            if (triangle == null)
                throw new ArgumentNullException("triangle");
            if (p == null)
                throw new ArgumentNullException("p");
            if (projection == null)
                throw new ArgumentNullException("projection");

            //Projections of the three known coordinates (needed as 2D info is lost)
            I2DCoordinate v1_2d = projection.Corresponding2DPoint(triangle.Vertex1);
            I2DCoordinate v2_2d = projection.Corresponding2DPoint(triangle.Vertex2);
            I2DCoordinate v3_2d = projection.Corresponding2DPoint(triangle.Vertex3);

            //lengths of sides of triangle
            double a = Math.Sqrt((v2_2d.X - v1_2d.X) * (v2_2d.X - v1_2d.X) + (v2_2d.Y - v1_2d.Y) * (v2_2d.Y - v1_2d.Y));
            double b = Math.Sqrt((v3_2d.X - v1_2d.X) * (v3_2d.X - v1_2d.X) + (v3_2d.Y - v1_2d.Y) * (v3_2d.Y - v1_2d.Y));
            double c = Math.Sqrt((v3_2d.X - v2_2d.X) * (v3_2d.X - v2_2d.X) + (v3_2d.Y - v2_2d.Y) * (v3_2d.Y - v2_2d.Y));

            //Lenghts from vertices to point of interpolation
            double x = Math.Sqrt((p.X - v1_2d.X) * (p.X - v1_2d.X) + (p.Y - v1_2d.Y) * (p.Y - v1_2d.Y));
            double y = Math.Sqrt((p.X - v2_2d.X) * (p.X - v2_2d.X) + (p.Y - v2_2d.Y) * (p.Y - v2_2d.Y));
            double z = Math.Sqrt((p.X - v3_2d.X) * (p.X - v3_2d.X) + (p.Y - v3_2d.Y) * (p.Y - v3_2d.Y));

            //Area of triangle using each vertex and the point
            double area1_xy = 0.25 * Math.Sqrt((a + (x + y)) * (y - (a - x)) * (y + (a - x)) * (a + (x - y)));
            double area2_xy = 0.25 * Math.Sqrt((b + (x + z)) * (z - (b - x)) * (z + (b - x)) * (b + (x - z)));
            double area3_xy = 0.25 * Math.Sqrt((c + (y + z)) * (z - (c - y)) * (z + (c - y)) * (c + (y - z)));

            double summed_area_xy = area3_xy + area2_xy + area1_xy;

            //Formula for triangle interpolation
            double px = triangle.Vertex1.X * (area3_xy / summed_area_xy) + triangle.Vertex2.X * (area2_xy / summed_area_xy) + triangle.Vertex3.X * (area1_xy / summed_area_xy);
            double py = triangle.Vertex1.Y * (area3_xy / summed_area_xy) + triangle.Vertex2.Y * (area2_xy / summed_area_xy) + triangle.Vertex3.Y * (area1_xy / summed_area_xy);
            double pz = triangle.Vertex1.Z * (area3_xy / summed_area_xy) + triangle.Vertex2.Z * (area2_xy / summed_area_xy) + triangle.Vertex3.Z * (area1_xy / summed_area_xy);

            return CoordinateFactory.Create3DCartesian(px, py, pz);

        }
    }
}
