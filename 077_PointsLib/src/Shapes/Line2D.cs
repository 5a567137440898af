/*
 * Models a 2D line segment between a start and an end coordinate. It measures how far a point lies
 * from the segment by projecting the point onto the segment's direction, clamping to the ends, and
 * taking the Euclidean distance to the clamped point.
 */
using PointsLib.Triangulations;
using System;

namespace PointsLib.Shapes
{
    public class Line2D : I2DLine
    {
        public I2DCoordinate Start { get; private set; }

        public I2DCoordinate End { get; private set; }

        public Line2D(I2DCoordinate start, I2DCoordinate end)
        {
            this.Start = start;
            this.End = end;
        }

        public double ShortestDistanceToLineFrom(I2DCoordinate coordinate)
        {
            double x1 = this.Start.X;
            double y1 = this.Start.Y;

            double x2 = this.End.X;
            double y2 = this.End.Y;

            double dx = coordinate.X;
            double dy = coordinate.Y;

            double A = x2 - x1;
            double B = y2 - y1;

            double mag2 =  (A * A) + (B * B);
            // u is the point's projection as a fraction of the segment: 0 at Start, 1 at End.
            double u = (((dx - x1) * A) + ((dy - y1) * B)) / mag2;

            // Clamping keeps the nearest point on the segment rather than on the infinite line.
            // For example, Start (0,0), End (2,0) and point (3,1) give u 1.5, which is clamped to
            // 1, so the distance is 1, measured to (2,0).
            if (u > 1) u = 1;
            if (u < 0) u = 0;

            double ix = x1 + (u * A);
            double iy = y1 + (u * B);

            double dxx = ix - dx;
            double dyy = iy - dy;

            return Math.Sqrt(Math.Pow(dxx, 2) + Math.Pow(dyy, 2));
        }
    }
}
