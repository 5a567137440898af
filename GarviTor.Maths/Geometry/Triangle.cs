namespace GarviTor.Maths.Geometry
{
    public static class Triangle
    {
        /// <summary>
        /// True when the point lies inside the triangle a-b-c and not on any of its edges (either
        /// winding order).
        /// </summary>
        public static bool PointLiesStrictlyWithinTriangle((int, int) a, (int, int) b, (int, int) c, (int, int) point)
        {
            long d1 = Cross(a, b, point);
            long d2 = Cross(b, c, point);
            long d3 = Cross(c, a, point);

            return (d1 > 0 && d2 > 0 && d3 > 0) || (d1 < 0 && d2 < 0 && d3 < 0);
        }

        private static long Cross((int, int) from, (int, int) to, (int, int) point)
        {
            return (long)(to.Item1 - from.Item1) * (point.Item2 - from.Item2) - (long)(to.Item2 - from.Item2) * (point.Item1 - from.Item1);
        }
    }
}
