/*
 * Lets an Iteration be written as start.To(end) on an integer.
 */
namespace PointsLib.Functional
{
    public static class IterationExtensions
    {
        public static Iteration To(this int n, int m)
        {
            return new Iteration(n, m);
        }
    }
}
