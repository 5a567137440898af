/*
 * Runs an action over integers from a start toward an end, stepping by one up or down and stopping
 * before the end. For example, 5 to 2 gives 5, 4, 3, and equal bounds give nothing.
 */
using System;
using System.Linq;

namespace PointsLib.Functional
{
    public class Iteration
    {
        private int _n;
        private int _m;
        private int increment;

        public Iteration(int n, int m)
        {
            _n = n;
            _m = m;
        }

        public void Increment(double incr)
        {

        }

        public void Iterate(Action<int> act)
        {
            int sign = Math.Sign(_m - _n);
            var range = (_m - _n) * sign;
            Enumerable.Range(0, range).Select(i => _n + sign * i)
                  .ToList()
                  .ForEach(i => act(i));
        }
    }
}
