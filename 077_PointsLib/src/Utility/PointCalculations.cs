/*
 * Computes a triangle's area from three points with Heron's formula on their pairwise distances;
 * sides 3, 4 and 5 give s = 6 and area 6.
 */
using MathsLib;
using PointsLib.Monitoring;
using System;

namespace PointsLib.Utility
{
    public class PointCalculations
    {
        public static double AreaOfTriangle(IMonitorable point1, IMonitorable point2, IMonitorable point3)
        {
            double a = point1.DistanceToPoint(point2);
            double b = point2.DistanceToPoint(point3);
            double c = point3.DistanceToPoint(point1);

            double s = (a + b + c) /2;
            return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
        }
    }
}
