/*
 * Sets up a point set over a point container. The constructor keeps the container and its point
 * sequence, then wires 24 Lazy statistics: minimum, maximum, mean, variance and median of X, Y and
 * Z, plus minimum, mean and maximum of Theta, Phi and R. Each statistic scans records only when it
 * is first read, and its value is then cached. Variance and Median are helpers that the lazy
 * fields call. The subclass constructors pass their containers up, and PointSet3D.ofSeq copies a
 * sequence into an array container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using PointsLib.Monitoring;

namespace PointsLib
{
    // The construction of ContainerPointSet3D and its subclasses: the statistics of the set are
    // computed on first use (the lazy fields of ContainerPointSet3D.cs).
    internal partial class ContainerPointSet3D<a>
    {
        internal ContainerPointSet3D(PointContainerType<a> pointContainer)
        {
            this.pointContainer = pointContainer;
            // Every lazy field reads records, so each statistic walks the sequence once, on its
            // first use.
            this.records = PointContainerUtils.pointContainerAsSequence(pointContainer);

            // Min, Max and Average over doubles throw InvalidOperationException on an empty set.
            // That happens when the value is first read, not here.
            lazyMinX = new Lazy<double>(() => records.Min(p => p.X));
            lazyMaxX = new Lazy<double>(() => records.Max(p => p.X));
            lazyMeanX = new Lazy<double>(() => records.Average(p => p.X));
            // The variance reads lazyMeanX.Value, so the mean is computed once and shared by both
            // statistics.
            lazyVarianceX = new Lazy<double>(() => Variance(p => p.X, lazyMeanX.Value));
            lazyMedianX = new Lazy<double>(() => Median(p => p.X));
            lazyMinY = new Lazy<double>(() => records.Min(p => p.Y));
            lazyMaxY = new Lazy<double>(() => records.Max(p => p.Y));
            lazyMeanY = new Lazy<double>(() => records.Average(p => p.Y));
            lazyVarianceY = new Lazy<double>(() => Variance(p => p.Y, lazyMeanY.Value));
            lazyMedianY = new Lazy<double>(() => Median(p => p.Y));
            lazyMinZ = new Lazy<double>(() => records.Min(p => p.Z));
            lazyMaxZ = new Lazy<double>(() => records.Max(p => p.Z));
            lazyMeanZ = new Lazy<double>(() => records.Average(p => p.Z));
            lazyVarianceZ = new Lazy<double>(() => Variance(p => p.Z, lazyMeanZ.Value));
            lazyMedianZ = new Lazy<double>(() => Median(p => p.Z));
            // The minimum and maximum compare Angle values directly. The mean averages the radian
            // values and rebuilds an Angle from that average.
            lazyMinTheta = new Lazy<Angle>(() => records.Select(p => p.Theta).Min());
            lazyMeanTheta = new Lazy<Angle>(() => Angle.CreateFromRadians(records.Average(p => p.Theta.InRadians)));
            lazyMaxTheta = new Lazy<Angle>(() => records.Select(p => p.Theta).Max());
            lazyMinPhi = new Lazy<Angle>(() => records.Select(p => p.Phi).Min());
            lazyMeanPhi = new Lazy<Angle>(() => Angle.CreateFromRadians(records.Average(p => p.Phi.InRadians)));
            lazyMaxPhi = new Lazy<Angle>(() => records.Select(p => p.Phi).Max());
            lazyMinR = new Lazy<double>(() => records.Min(p => p.R));
            lazyMeanR = new Lazy<double>(() => records.Average(p => p.R));
            lazyMaxR = new Lazy<double>(() => records.Max(p => p.R));
        }

        /// <summary>The population variance of one coordinate.</summary>
        private double Variance(Func<a, double> coordinate, double mean)
        {
            // Divides by the count, giving the population variance. For X values 1 and 3, the mean
            // is 2, the squared deviations are 1 and 1, and the variance is 1.
            return records.Average(p => (coordinate(p) - mean) * (coordinate(p) - mean));
        }

        /// <summary>The middle value of one coordinate; the mean of the two middle values for an even count.</summary>
        private double Median(Func<a, double> coordinate)
        {
            // Sorts a fresh copy of one coordinate on every call. For example, 3, 1, 2 sorts to 1,
            // 2, 3 and gives 2. Four values 4, 1, 3, 2 give (2 + 3) / 2 = 2.5.
            var sorted = records.Select(coordinate).OrderBy(value => value).ToArray();
            if (sorted.Length == 0)
                throw new InvalidOperationException(LocalisationLib.Mathematics.MEDIAN_OF_EMPTY_SEQUENCE);
            int middle = sorted.Length / 2;
            return sorted.Length % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2.0;
        }
    }

    internal partial class ContainerIndexedPointSet3D<a>
    {
        internal ContainerIndexedPointSet3D(PointContainerType<a> pointContainer) : base(pointContainer)
        {
        }
    }

    partial class ContainerDisplacedPointSet3D<a>
    {
        /// <summary>
        /// Wraps the dictionary, keyed by monitored point, as a displaced-point container for the
        /// base constructor.
        /// </summary>
        internal ContainerDisplacedPointSet3D(IDictionary<IMonitorable, a> displacedPoints)
            : base(PointContainerType<a>.NewDisplacedPointDictionary(displacedPoints))
        {
        }
    }

    public static partial class PointSet3D
    {
        /// <summary>
        /// A point set holding the points of the sequence in an array.
        /// </summary>
        public static I3DPointSet<a> ofSeq<a>(IEnumerable<a> points) where a : I3DCoordinate
        {
            // ToArray reads the sequence once into a new array, so later changes to the source
            // sequence are not seen by the set.
            return new ContainerPointSet3D<a>(PointContainerType<a>.NewPointArray(points.ToArray()));
        }
    }
}
