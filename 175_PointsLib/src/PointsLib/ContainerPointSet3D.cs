/*
 * Holds a set of 3D points in two forms, a PointContainerType used for counting and indexing and a
 * plain sequence used for enumeration, and exposes per-axis and angular statistics over them.
 * Every statistic property, internal or reached through I3DPointSet, only reads the Value of a
 * matching Lazy field, so each figure is computed at most once, on first read, and then shared.
 * Count is instead recounted from the container on every call. Spatial partitioning hands the
 * whole set to the octree builder.
 */
using System;
using System.Collections.Generic;
using PointsLib.DataStructures;
using Microsoft.FSharp.Core;
using MathsLib;

namespace PointsLib
{
    [System.Serializable]
    internal partial class ContainerPointSet3D<a>
        : global::System.Collections.Generic.IEnumerable<a>
        , global::PointsLib.I3DPointSet<a>
        where a : I3DCoordinate
    {
        /// <summary>
        /// Read by this class's Count and by the indexer of the indexed subclass; enumeration does
        /// not use it.
        /// </summary>
        internal PointContainerType<a> pointContainer;

        /// <summary>
        /// Source for both GetEnumerator methods; no member here checks it against pointContainer,
        /// so whoever assigns the two keeps them holding the same points, or Count and a foreach
        /// loop will disagree.
        /// </summary>
        internal IEnumerable<a> records;

        internal IEnumerable<a> PointRecords => records;

        /// <summary>
        /// None of the Lazy fields is assigned in this class body; each must be set before its
        /// property is read, since a null field throws NullReferenceException on Value. Once read,
        /// a Lazy keeps its result, or in its default mode a thrown exception, for every later
        /// read.
        /// </summary>
        internal global::System.Lazy<double> lazyMinX;

        internal global::System.Lazy<double> lazyMaxX;

        internal global::System.Lazy<double> lazyMeanX;

        internal global::System.Lazy<double> lazyVarianceX;

        internal global::System.Lazy<double> lazyMedianX;

        internal global::System.Lazy<double> lazyMinY;

        internal global::System.Lazy<double> lazyMaxY;

        internal global::System.Lazy<double> lazyMeanY;

        internal global::System.Lazy<double> lazyVarianceY;

        internal global::System.Lazy<double> lazyMedianY;

        internal global::System.Lazy<double> lazyMinZ;

        internal global::System.Lazy<double> lazyMaxZ;

        internal global::System.Lazy<double> lazyMeanZ;

        internal global::System.Lazy<double> lazyVarianceZ;

        internal global::System.Lazy<double> lazyMedianZ;

        internal global::System.Lazy<global::MathsLib.Angle> lazyMinTheta;

        internal global::System.Lazy<global::MathsLib.Angle> lazyMeanTheta;

        internal global::System.Lazy<global::MathsLib.Angle> lazyMaxTheta;

        internal global::System.Lazy<global::MathsLib.Angle> lazyMinPhi;

        internal global::System.Lazy<global::MathsLib.Angle> lazyMeanPhi;

        internal global::System.Lazy<global::MathsLib.Angle> lazyMaxPhi;

        internal global::System.Lazy<double> lazyMinR;

        internal global::System.Lazy<double> lazyMeanR;

        internal global::System.Lazy<double> lazyMaxR;

        /// <summary>
        /// Not cached: each read asks PointContainerUtils.countPoints to count the container again.
        /// </summary>
        internal int Count => PointContainerUtils.countPoints<a>(pointContainer);


        internal PointContainerType<a> Container => pointContainer;


        internal double MinX => lazyMinX.Value;

        internal double MeanX => lazyMeanX.Value;

        internal double MaxX => lazyMaxX.Value;

        internal double VarianceX => lazyVarianceX.Value;

        /// <summary>
        /// Derived on every read as the square root of the cached variance, e.g. a variance of 2.25
        /// gives 1.5; only the variance itself is memoised, and a negative or NaN variance yields
        /// NaN.
        /// </summary>
        internal double StandardDeviationX => Math.Sqrt(lazyVarianceX.Value);

        internal double MedianX => lazyMedianX.Value;

        internal double MinY => lazyMinY.Value;

        internal double MeanY => lazyMeanY.Value;

        internal double MaxY => lazyMaxY.Value;

        internal double VarianceY => lazyVarianceY.Value;

        internal double StandardDeviationY => Math.Sqrt(lazyVarianceY.Value);

        internal double MedianY => lazyMedianY.Value;

        internal double MinZ => lazyMinZ.Value;

        internal double MeanZ => lazyMeanZ.Value;

        internal double MaxZ => lazyMaxZ.Value;

        internal double VarianceZ => lazyVarianceZ.Value;

        internal double StandardDeviationZ => Math.Sqrt(lazyVarianceZ.Value);

        internal double MedianZ => lazyMedianZ.Value;

        internal global::MathsLib.Angle MinTheta => lazyMinTheta.Value;

        internal global::MathsLib.Angle MeanTheta => lazyMeanTheta.Value;

        internal global::MathsLib.Angle MaxTheta => lazyMaxTheta.Value;

        internal global::MathsLib.Angle MinPhi => lazyMinPhi.Value;

        internal global::MathsLib.Angle MeanPhi => lazyMeanPhi.Value;

        internal global::MathsLib.Angle MaxPhi => lazyMaxPhi.Value;

        internal double MinR => lazyMinR.Value;

        internal double MeanR => lazyMeanR.Value;

        internal double MaxR => lazyMaxR.Value;

        /// <summary>
        /// The explicit I3DPointSet members read the same Lazy fields as the internal properties,
        /// so both routes see one cached value; only Count, the X/Y/Z min, max, mean and median,
        /// and the Theta/Phi min and max are exposed this way.
        /// </summary>
        int global::PointsLib.I3DPointSet<a>.Count => PointContainerUtils.countPoints<a>(pointContainer);

        double global::PointsLib.I3DPointSet<a>.MaxX => lazyMaxX.Value;

        double global::PointsLib.I3DPointSet<a>.MinX => lazyMinX.Value;

        double global::PointsLib.I3DPointSet<a>.MeanX => lazyMeanX.Value;

        double global::PointsLib.I3DPointSet<a>.MedianX => lazyMedianX.Value;

        double global::PointsLib.I3DPointSet<a>.MaxY => lazyMaxY.Value;

        double global::PointsLib.I3DPointSet<a>.MinY => lazyMinY.Value;

        double global::PointsLib.I3DPointSet<a>.MeanY => lazyMeanY.Value;

        double global::PointsLib.I3DPointSet<a>.MedianY => lazyMedianY.Value;

        double global::PointsLib.I3DPointSet<a>.MaxZ => lazyMaxZ.Value;

        double global::PointsLib.I3DPointSet<a>.MinZ => lazyMinZ.Value;

        double global::PointsLib.I3DPointSet<a>.MeanZ => lazyMeanZ.Value;

        double global::PointsLib.I3DPointSet<a>.MedianZ => lazyMedianZ.Value;

        global::MathsLib.Angle global::PointsLib.I3DPointSet<a>.MaxTheta => lazyMaxTheta.Value;

        global::MathsLib.Angle global::PointsLib.I3DPointSet<a>.MinTheta => lazyMinTheta.Value;

        global::MathsLib.Angle global::PointsLib.I3DPointSet<a>.MaxPhi => lazyMaxPhi.Value;

        global::MathsLib.Angle global::PointsLib.I3DPointSet<a>.MinPhi => lazyMinPhi.Value;

        global::PointsLib.DataStructures.ISpatialTree<a> global::PointsLib.I3DPointSet<a>.SpatiallyPartionAtScale(double scale)
        {
            return global::PointsLib.DataStructures.FSharpOctree.Octree<a>.BuildOctree<object>(15, this);
        }

        internal global::PointsLib.DataStructures.ISpatialTree<a> SpatiallyPartionAtScale<b>(b scale)
        {
            return global::PointsLib.DataStructures.FSharpOctree.Octree<a>.BuildOctree<object>(15, this);
        }

        /// <summary>
        /// Both enumerators ask records for a new enumerator on each call, so a deferred sequence
        /// is evaluated again for every foreach.
        /// </summary>
        IEnumerator<a> global::System.Collections.Generic.IEnumerable<a>.GetEnumerator()
        {
            return records.GetEnumerator();
        }

        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
        {
            return records.GetEnumerator();
        }
    }
}
