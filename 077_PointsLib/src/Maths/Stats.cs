using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Maths
{
    /// <summary>
    /// Population-variance arithmetic: divides by n.
    /// </summary>
    public static class Stats
    {
        #region Variance
        /// <summary>
        /// NB: sums the different by VALUE
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double VarinceOfPopulation(IEnumerable<double> data)
        {
            var n = data.Count();
            var mean = data.Average();
            // An empty sequence already throws in Average above, before this check.
            if (n < 1) { throw new ArgumentException(); }
            return data.Sum(x => (x - mean) * (x - mean)) / n;
        }
        #endregion
    }
}
