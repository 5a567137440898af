/*
 * Lazily computes and caches summary statistics over the 3D points a subclass supplies through
 * PointRecords. It covers bounds, means, medians, variances and standard deviations for X, Y and
 * Z, plus the theta and phi ranges and means. Each value is computed on its first read and kept in
 * a nullable field that nothing here resets. Enumeration reads PointRecords directly, and spatial
 * partitioning builds an octree over the set itself.
 */
using PointsLib.DataStructures;
using PointsLib.DataStructures.FSharpOctree;
using MathsLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib
{
    public abstract class BasePointSet3D<T> : I3DPointSet<T>
    where T : I3DCoordinate
    {
        /// <summary>
        /// Each null field marks a statistic not yet computed; after the first read the stored
        /// value is returned.
        /// </summary>
        private double? _min_x;
        private double? _max_x;
        private double? _min_y;
        private double? _max_y;
        private double? _min_z;
        private double? _max_z;
        private double? _mean_x;
        private double? _mean_y;
        private double? _mean_z;
        private double? _median_x;
        private double? _median_y;
        private double? _median_z;
        private Angle? _min_theta;
        private Angle? _max_theta;
        private Angle? _min_phi;
        private Angle? _max_phi;
        private double? _variance_x;
        private double? _variance_y;
        private double? _variance_z;
        private double? _mean_theta;
        private double? _mean_phi;
        private double? _mean_r;

        /// <summary>
        /// Gets the point records.
        /// </summary>
        /// <value>The point records.</value>
        protected abstract IEnumerable<T> PointRecords { get; }
        /// <summary>
        /// Counts by enumerating PointRecords on every call unless a subclass overrides it.
        /// </summary>
        public virtual Int32 Count => PointRecords.Count();
        /// <summary>
        /// With no points, LINQ Min, Max and Average throw InvalidOperationException.
        /// </summary>
        public double MinX => (_min_x ?? (_min_x = PointRecords.Min(mn => mn.X))).Value;
        public double MaxX => (_max_x ?? (_max_x = PointRecords.Max(mn => mn.X))).Value;
        public double MinY => (_min_y ?? (_min_y = PointRecords.Min(mn => mn.Y))).Value;
        public double MaxY => (_max_y ?? (_max_y = PointRecords.Max(mn => mn.Y))).Value;
        public double MinZ => (_min_z ?? (_min_z = PointRecords.Min(mn => mn.Z))).Value;
        public double MaxZ => (_max_z ?? (_max_z = PointRecords.Max(mn => mn.Z))).Value;
        public double MeanX => (_mean_x ?? (_mean_x = PointRecords.Average(mn => mn.X))).Value;
        public double MeanY => (_mean_y ?? (_mean_y = PointRecords.Average(mn => mn.Y))).Value;
        public double MeanZ => (_mean_z ?? (_mean_z = PointRecords.Average(mn => mn.Z))).Value;
        public double MedianX => (_median_x ?? (_median_x = PointRecords.Median(mn => mn.X))).Value;
        public double MedianY => (_median_y ?? (_median_y = PointRecords.Median(mn => mn.Y))).Value;
        public double MedianZ => (_median_z ?? (_median_z = PointRecords.Median(mn => mn.Z))).Value;
        /// <summary>
        /// Theta is compared through InDegrees, while phi below uses InDegrees360.
        /// </summary>
        public Angle MinTheta => (_min_theta ?? (_min_theta = Angle.CreateFromDegrees(PointRecords.Min(mn => mn.Theta.InDegrees)))).Value;
        public Angle MaxTheta => (_max_theta ?? (_max_theta = Angle.CreateFromDegrees(PointRecords.Max(mn => mn.Theta.InDegrees)))).Value;
        public Angle MinPhi => (_min_phi ?? (_min_phi = Angle.CreateFromDegrees(PointRecords.Min(mn => mn.Phi.InDegrees360)))).Value;
        public Angle MaxPhi => (_max_phi ?? (_max_phi = Angle.CreateFromDegrees(PointRecords.Max(mn => mn.Phi.InDegrees360)))).Value;
        /// <summary>
        /// Population variance around the cached mean. Example: z values 0, 2 and 4 give mean 2 and
        /// variance (4+0+4)/3, about 2.67.
        /// </summary>
        public double VarianceX => (_variance_x ?? (_variance_x = PointRecords.Average(rc => Math.Pow(rc.X - MeanX, 2)))).Value;
        public double VarianceY => (_variance_y ?? (_variance_y = PointRecords.Average(rc => Math.Pow(rc.Y - MeanY, 2)))).Value;
        public double VarianceZ => (_variance_z ?? (_variance_z = PointRecords.Average(rc => Math.Pow(rc.Z - MeanZ, 2)))).Value;
        /// <summary>
        /// Square root of the population variance, reusing its cached value.
        /// </summary>
        public double StandardDeviationX => Math.Sqrt(VarianceX);
        public double StandardDeviationY => Math.Sqrt(VarianceY);
        public double StandardDeviationZ => Math.Sqrt(VarianceZ);
        public double MeanR => (_mean_r ?? (_mean_r = PointRecords.Average(mn => mn.R))).Value;
        /// <summary>
        /// Arithmetic means of the angles converted to double, cast back to Angle.
        /// </summary>
        public Angle MeanTheta => (Angle)(_mean_theta ?? (_mean_theta = PointRecords.Average(mn => (double)mn.Theta))).Value;
        public Angle MeanPhi => (Angle)(_mean_phi ?? (_mean_phi = PointRecords.Average(mn => (double)mn.Phi))).Value;
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public IEnumerator<T> GetEnumerator()
        {
            return PointRecords.GetEnumerator();
        }
        /// <summary>
        /// The scale argument is not used here; the octree is built from this set with a fixed
        /// first argument of 15.
        /// </summary>
        public virtual ISpatialTree<T> SpatiallyPartionAtScale(Double scale)
        {
            return Octree<T>.BuildOctree<T>(15, this);
        }
    }
}
