/*
 * Lazily computes and caches summary statistics over the 2D points a subclass supplies through
 * PointRecords: bounds, means, medians, variances, mean radius and the phi range. Each value is
 * computed on its first read and stored in a nullable field. Nothing here clears those fields, so
 * later reads return the values from that first read. Count and enumeration go to PointRecords on
 * every call.
 */
using MathsLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib
{
    public abstract class BasePointSet2D<T> : I2DPointSet<T>
    where T : I2DCoordinate
    {
        #region backing fileds
        /// <summary>
        /// A null field means the statistic has not been computed yet.
        /// </summary>
        private double? _min_x;
        private double? _max_x;
        private double? _min_y;
        private double? _max_y;
        private double? _mean_x;
        private double? _mean_y;
        private double? _median_x;
        private double? _median_y;
        private Angle? _min_phi;
        private Angle? _max_phi;
        private double? _variance_x;
        private double? _variance_y;
        private double? _mean_phi;
        private double? _mean_r;
        #endregion

        /// <summary>
        /// Gets the point records.
        /// </summary>
        /// <value>The point records.</value>
        protected abstract IEnumerable<T> PointRecords { get; }
        /// <summary>
        /// On an empty PointRecords, LINQ Min, Max and Average over doubles throw
        /// InvalidOperationException.
        /// </summary>
        public double MinX => (_min_x ?? (_min_x = PointRecords.Min(mn => mn.X))).Value;
        public double MaxX => (_max_x ?? (_max_x = PointRecords.Max(mn => mn.X))).Value;
        public double MinY => (_min_y ?? (_min_y = PointRecords.Min(mn => mn.Y))).Value;
        public double MaxY => (_max_y ?? (_max_y = PointRecords.Max(mn => mn.Y))).Value;
        public double MeanX => (_mean_x ?? (_mean_x = PointRecords.Average(mn => mn.X))).Value;
        public double MeanY => (_mean_y ?? (_mean_y = PointRecords.Average(mn => mn.Y))).Value;
        public double MedianX => (_median_x ?? (_median_x = PointRecords.Median(mn => mn.X))).Value;
        public double MedianY => (_median_y ?? (_median_y = PointRecords.Median(mn => mn.Y))).Value;
        /// <summary>
        /// Phi values are compared through InDegrees360, and the result is rebuilt as an Angle from
        /// degrees.
        /// </summary>
        public Angle MinPhi => (_min_phi ?? (_min_phi = Angle.CreateFromDegrees(PointRecords.Min(mn => mn.Phi.InDegrees360)))).Value;
        public Angle MaxPhi => (_max_phi ?? (_max_phi = Angle.CreateFromDegrees(PointRecords.Max(mn => mn.Phi.InDegrees360)))).Value;
        /// <summary>
        /// Population variance (divides by n), computed around the cached MeanX. Example: x values
        /// 1 and 3 give mean 2 and variance (1+1)/2 = 1.
        /// </summary>
        public double VarianceX => (_variance_x ?? (_variance_x = PointRecords.Average(rc => Math.Pow(rc.X - MeanX, 2)))).Value;
        public double VarianceY => (_variance_y ?? (_variance_y = PointRecords.Average(rc => Math.Pow(rc.Y - MeanY, 2)))).Value;
        public double StandardDeviationX => Math.Sqrt(VarianceX);
        public double StandardDeviationY => Math.Sqrt(VarianceY);
        public double MeanR => (_mean_r ?? (_mean_r = PointRecords.Average(mn => mn.R))).Value;
        /// <summary>
        /// A plain arithmetic mean of each Phi converted to double, cast back to Angle.
        /// </summary>
        public Angle MeanPhi => (Angle)(_mean_phi ?? (_mean_phi = PointRecords.Average(mn => (double)mn.Phi))).Value;
        /// <summary>
        /// Enumerates PointRecords on each call; it is virtual so a subclass can return a stored
        /// count.
        /// </summary>
        public virtual Int32 Count => PointRecords.Count();
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public IEnumerator<T> GetEnumerator()
        {
            return PointRecords.GetEnumerator();
        }

    }
}
