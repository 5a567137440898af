using PointsLib;
using PointsLib.Maths;
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;
using UtilitiesLib.Extensions;

namespace PointsLib.Maths
{
    /// <summary>
    /// Every overload returns a dictionary keyed by (horizontal, vertical) bin index; only bins
    /// that received at least one point appear as keys, so an empty cloud gives an empty
    /// dictionary.
    /// </summary>
    public static class PointBinning
    {
        #region Binning of a point cloud
        /// <summary>
        /// Bins an I3DPointSet into bins of calculated widths.
        /// </summary>
        /// <typeparam name="T">Any class that implements I3DCoordinate</typeparam>
        /// <param name="cloudToBin">An I3DPointSet</param>
        /// <param name="horizontalValueMapping"></param>
        /// <param name="verticalValueMapping"></param>
        /// <param name="horizontalNumberOfBins"></param>
        /// <param name="verticalNumberOfBins"></param>
        /// <param name="horizontalBinEdges"></param>
        /// <param name="verticalBinEdges"></param>
        /// <param name="horizontalStartingBinEdge"></param>
        /// <param name="verticalStartingBinEdge"></param>
        /// <param name="horizontalFinalBinEdge"></param>
        /// <param name="verticalFinalBinEdge"></param>
        /// <returns></returns>
        public static IDictionary<(int, int), ICollection<T>> BinPoints<T>(this I3DPointSet<T> cloudToBin, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, int horizontalNumberOfBins, int verticalNumberOfBins, out IEnumerable<double> horizontalBinEdges, out IEnumerable<double> verticalBinEdges, double? horizontalStartingBinEdge = null, double? verticalStartingBinEdge = null, double? horizontalFinalBinEdge = null, double? verticalFinalBinEdge = null) where T : I3DCoordinate
        {
            #region Validation
            // perform validation of function arguemnents
            if (cloudToBin == null) { throw new ArgumentNullException(nameof(cloudToBin)); }
            if (horizontalValueMapping == null) { throw new ArgumentNullException(nameof(horizontalValueMapping)); }
            if (verticalValueMapping == null) { throw new ArgumentNullException(nameof(verticalValueMapping)); }
            // A zero bin count would divide by zero in CalculateBinSize, so it is rejected here.
            if (horizontalNumberOfBins <= 0) { throw new ArgumentOutOfRangeException(nameof(horizontalNumberOfBins)); }
            if (verticalNumberOfBins <= 0) { throw new ArgumentOutOfRangeException(nameof(verticalNumberOfBins)); }
            #endregion Validation

            #region Calculate Grid Hyper Parameters
            // calculate grid boundaries (if required)
            if (!horizontalStartingBinEdge.HasValue) { horizontalStartingBinEdge = Math.Floor(cloudToBin.Min((T pt) => horizontalValueMapping(pt))); }
            // Missing bounds are widened to whole numbers, e.g. a minimum of 2.3 gives a starting
            // edge of 2 and a maximum of 7.6 gives a final edge of 8; with an empty cloud Min and
            // Max throw instead of returning a bound.
            if (!verticalStartingBinEdge.HasValue) { verticalStartingBinEdge = Math.Floor(cloudToBin.Min((T pt) => verticalValueMapping(pt))); }
            if (!horizontalFinalBinEdge.HasValue) { horizontalFinalBinEdge = Math.Ceiling(cloudToBin.Max((T pt) => horizontalValueMapping(pt))); if (horizontalFinalBinEdge == horizontalStartingBinEdge) { horizontalFinalBinEdge += 1; } }
            if (!verticalFinalBinEdge.HasValue) { verticalFinalBinEdge = Math.Ceiling(cloudToBin.Max((T pt) => verticalValueMapping(pt))); if (verticalFinalBinEdge == verticalStartingBinEdge) { verticalFinalBinEdge += 1; } }

            // calculate bin dimensions
            var horizontalBinSize = CalculateBinSize(horizontalStartingBinEdge.Value, horizontalFinalBinEdge.Value, horizontalNumberOfBins);
            // The size is rounded up, so the last edge can lie past the final bin edge, e.g. edges
            // 0 to 10 with 3 bins give a size of 3.34 and a last edge of 10.02.
            var verticalBinSize = CalculateBinSize(verticalStartingBinEdge.Value, verticalFinalBinEdge.Value, verticalNumberOfBins);

            // calculate bin boundaries
            horizontalBinEdges = CalculateBinEdges(horizontalStartingBinEdge.Value, horizontalBinSize, horizontalNumberOfBins);
            // These edges always hold numberOfBins + 1 values, but points outside them are not
            // dropped: the index function used below gives them negative or too large indices.
            verticalBinEdges = CalculateBinEdges(verticalStartingBinEdge.Value, verticalBinSize, verticalNumberOfBins);

            // Start edges are read through .Value inside the lambda, so they must stay assigned;
            // they were filled in above whenever null.
            Func<T, (int, int)> binIndexCalculation = (x) => BinningIndexCalculation(x, horizontalValueMapping, verticalValueMapping, horizontalBinSize, verticalBinSize, horizontalStartingBinEdge.Value, verticalStartingBinEdge.Value);
            #endregion Calculate Grid Hyper Parameters

            // perform the binning
            return cloudToBin.ExecuteBinning(binIndexCalculation);
        }
        /// <summary>
        /// Bins an IPointSet into specified bin dimensions.
        /// </summary>
        /// <typeparam name="T">Any class that implements IVector</typeparam>
        /// <param name="cloudToBin">An I3DPointSet</param>
        /// <param name="horizontalValueMapping">Function that maps a 3dCoordinate to a number for horizontal binning</param>
        /// <param name="verticalValueMapping">Function that maps a 3dCoordinate to a number for vertical binning</param>
        /// <param name="horizontalBinSize"></param>
        /// <param name="verticalBinSize"></param>
        /// <param name="horizontalBinEdges"></param>
        /// <param name="verticalBinEdges"></param>
        /// <param name="horizontalStartingBinEdge"></param>
        /// <param name="verticalStartingBinEdge"></param>
        /// <returns></returns>
        public static IDictionary<(int, int), ICollection<T>> BinPoints<T>(this I3DPointSet<T> cloudToBin, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, double horizontalBinSize, double verticalBinSize, out IEnumerable<double> horizontalBinEdges, out IEnumerable<double> verticalBinEdges, double? horizontalStartingBinEdge = null, double? verticalStartingBinEdge = null) where T : I3DCoordinate
        {
            #region Validation
            // perform validation of function arguemnents
            if (cloudToBin == null) { throw new ArgumentNullException(nameof(cloudToBin)); }
            if (horizontalValueMapping == null) { throw new ArgumentNullException(nameof(horizontalValueMapping)); }
            if (verticalValueMapping == null) { throw new ArgumentNullException(nameof(verticalValueMapping)); }
            if (horizontalBinSize <= 0d) { throw new ArgumentOutOfRangeException(nameof(horizontalBinSize)); }
            // A zero or negative size would make the floor division give infinite or reversed
            // indices, so it is rejected.
            if (verticalBinSize <= 0d) { throw new ArgumentOutOfRangeException(nameof(verticalBinSize)); }
            #endregion Validation

            #region Calculate Grid Hyper Parameters
            // calculate grid boundaries (if required)
            if (!horizontalStartingBinEdge.HasValue) { horizontalStartingBinEdge = Math.Floor(cloudToBin.Min((T pt) => horizontalValueMapping(pt))); }
            if (!verticalStartingBinEdge.HasValue) { verticalStartingBinEdge = Math.Floor(cloudToBin.Min((T pt) => verticalValueMapping(pt))); }

            // create binning function
            Func<T, (int, int)> binIndexCalculation = (x) => BinningIndexCalculation(x, horizontalValueMapping, verticalValueMapping, horizontalBinSize, verticalBinSize, horizontalStartingBinEdge.Value, verticalStartingBinEdge.Value);
            
            // perform the binning
            var bins = cloudToBin.ExecuteBinning(binIndexCalculation);

            // calculate bin boundaries - this is just storage for further analysis
            horizontalBinEdges = CalculateBinEdges(horizontalStartingBinEdge.Value, horizontalBinSize, bins.Keys.Select(x => x.Item1).Where(x => x >= 0).Distinct().Count());
            // Edge counts come from the number of distinct non-negative indices actually used, so
            // a gap of empty bins makes these lists shorter than the span of the data.
            verticalBinEdges = CalculateBinEdges(verticalStartingBinEdge.Value, verticalBinSize, bins.Keys.Select(x => x.Item2).Where(x => x >= 0).Distinct().Count());
            #endregion Calculate Grid Hyper Parameters
            return bins;
        }
        /// <summary>
        /// Bins an I3DPointSet into specified bins.
        /// </summary>
        /// <typeparam name="T">Any class that implements I3DCoordinate</typeparam>
        /// <param name="cloudToBin">An I3DPointSet</param>
        /// <param name="horizontalValueMapping">Function that maps a 3dCoordinate to a number for horizontal binning</param>
        /// <param name="verticalValueMapping">Function that maps a 3dCoordinate to a number for vertical binning</param>
        /// <param name="horizontalBinEdges"></param>
        /// <param name="verticalBinEdges"></param>
        /// <returns></returns>
        public static IDictionary<(int, int), ICollection<T>> BinPoints<T>(this I3DPointSet<T> cloudToBin, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, IEnumerable<double> horizontalBinEdges, IEnumerable<double> verticalBinEdges) where T : I3DCoordinate
        {
            #region Validation
            // perform validation of function arguemnents
            if (cloudToBin == null) { throw new ArgumentNullException(nameof(cloudToBin)); }
            if (horizontalValueMapping == null) { throw new ArgumentNullException(nameof(horizontalValueMapping)); }
            if (verticalValueMapping == null) { throw new ArgumentNullException(nameof(verticalValueMapping)); }
            if (horizontalBinEdges == null) { throw new ArgumentNullException(nameof(horizontalBinEdges)); }
            if (verticalBinEdges == null) { throw new ArgumentNullException(nameof(verticalBinEdges)); }
            #endregion Validation

            // ensure these lists are ordered
            var orderedHorizontalBinEdges = horizontalBinEdges.OrderBy(y => y).ToList();
            // Sorting lets the variable-width search stop at the first edge above the value, and
            // makes First() the lowest edge for the fixed-width case.
            var orderedVerticalBinEdges = verticalBinEdges.OrderBy(y => y).ToList();

            #region Calculate Grid Hyper Parameters
            // create binning function
            Func<T, (int, int)> binIndexCalculation;
            // Both axes must be evenly spaced to use the fixed-width function; if either is not,
            // both use the slower edge search. With fewer than two edges ElementAt(1) throws.
            if (TryCalculateBinSize(orderedHorizontalBinEdges, out double horizontalBinSize) &&
                TryCalculateBinSize(orderedVerticalBinEdges, out double verticalBinSize))
            {
                // bin widths are fixed, allows better performance in function
                binIndexCalculation = (x) => BinningIndexCalculation(x, horizontalValueMapping, verticalValueMapping, horizontalBinSize, verticalBinSize, orderedHorizontalBinEdges.First(), orderedVerticalBinEdges.First());
            }
            else
            {
                // bin widths are variable
                binIndexCalculation = (x) => BinningIndexCalculation(x, horizontalValueMapping, verticalValueMapping, orderedHorizontalBinEdges, orderedVerticalBinEdges);
            }
            #endregion Calculate Grid Hyper Parameters

            // perform the binning
            return cloudToBin.ExecuteBinning(binIndexCalculation);
        }
        /// <summary>
        /// Bins an I3DPointSet into bins given function to map points to bins.
        /// </summary>
        /// <remarks>
        /// This method allows ultimate control of bin assigment.
        /// </remarks>
        /// <typeparam name="T"></typeparam>
        /// <param name="cloudToBin"></param>
        /// <param name="horizontalValueMapping"></param>
        /// <param name="verticalValueMapping"></param>
        /// <param name="binIndexCalculation"></param>
        /// <returns></returns>
        public static IDictionary<(int, int), ICollection<T>> BinPoints<T>(this I3DPointSet<T> cloudToBin, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, Func<T, (int, int)> binIndexCalculation) where T : I3DCoordinate
        {
            #region Validation
            // perform validation of function arguemnents
            if (cloudToBin == null) { throw new ArgumentNullException(nameof(cloudToBin)); }
            if (horizontalValueMapping == null) { throw new ArgumentNullException(nameof(horizontalValueMapping)); }
            if (verticalValueMapping == null) { throw new ArgumentNullException(nameof(verticalValueMapping)); }
            if (binIndexCalculation == null) { throw new ArgumentNullException(nameof(binIndexCalculation)); }
            #endregion Validation

            #region Bin Assignment
            // perform the binning
            return cloudToBin.ExecuteBinning(binIndexCalculation);
            #endregion Bin Assignment
        }

        /// <summary>
        /// concrete function for calculating the bin of a point, when using fixed width bins
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="point"></param>
        /// <param name="horizontalValueMapping"></param>
        /// <param name="verticalValueMapping"></param>
        /// <param name="horizontalBinSize"></param>
        /// <param name="verticalBinSize"></param>
        /// <returns></returns>
        private static (int, int) BinningIndexCalculation<T>(T point, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, double horizontalBinSize, double verticalBinSize) where T : I3DCoordinate
        {
            // the bins should be equally spaced, therefore can bin match based on the size of rectangular bins
            return ((int)Math.Floor(horizontalValueMapping(point) / horizontalBinSize), (int)Math.Floor(verticalValueMapping(point) / verticalBinSize));
        }
        /// <summary>
        /// concrete function for calculating the bin of a point, when using fixed width bins and an offset
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="point"></param>
        /// <param name="horizontalValueMapping"></param>
        /// <param name="verticalValueMapping"></param>
        /// <param name="horizontalBinSize"></param>
        /// <param name="verticalBinSize"></param>
        /// <param name="horizontalOffset"></param>
        /// <param name="verticalOffset"></param>
        /// <returns></returns>
        private static (int, int) BinningIndexCalculation<T>(T point, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, double horizontalBinSize, double verticalBinSize, double horizontalOffset, double verticalOffset) where T : I3DCoordinate
        {
            // the bins should be equally spaced, therefore can bin match based on the size of rectangular bins
            return ((int)Math.Floor((horizontalValueMapping(point) - horizontalOffset) / horizontalBinSize), (int)Math.Floor((verticalValueMapping(point) - verticalOffset) / verticalBinSize));
        }
        /// <summary>
        /// concrete function for calculating the bin of a point, when using ordered list of bin edges
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="point"></param>
        /// <param name="horizontalValueMapping"></param>
        /// <param name="verticalValueMapping"></param>
        /// <param name="orderedHorizontalBinEdges"></param>
        /// <param name="orderedVerticalBinEdges"></param>
        /// <returns></returns>
        private static (int, int) BinningIndexCalculation<T>(T point, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, IEnumerable<double> orderedHorizontalBinEdges, IEnumerable<double> orderedVerticalBinEdges) where T : I3DCoordinate
        {
            // Indices start at -1 so a value below the first edge returns -1; a value between
            // edges k and k+1 returns k, e.g. edges {0, 1, 3} and value 2 give 1.
            Func<double, IEnumerable<double>, int> calculateBinIndex = (value, edges) =>
            {
                int binIndex = -1;
                foreach (var edge in edges)
                {
                    if (value < edge) { return binIndex; }
                    binIndex++;
                }
                // Values at or above the last edge also get -1, so points below and above the
                // range share one bin key.
                return -1; // NB: values that are bigger than any bins are given the bin index of -1
            };
            return (calculateBinIndex(horizontalValueMapping(point), orderedHorizontalBinEdges), calculateBinIndex(verticalValueMapping(point), orderedVerticalBinEdges));
        }
        /// <summary>
        /// concrete function for calculating the bin of a point, when using fixed width bins - discards bins over certain size
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="point"></param>
        /// <param name="horizontalValueMapping"></param>
        /// <param name="verticalValueMapping"></param>
        /// <param name="horizontalNumberOfBins"></param>
        /// <param name="VerticalNumberOfBins"></param>
        /// <param name="horizontalBinSize"></param>
        /// <param name="verticalBinSize"></param>
        /// <param name="horizontalOffset"></param>
        /// <param name="verticalOffset"></param>
        /// <returns></returns>
        private static (int, int) BinningIndexCalculation<T>(T point, Func<T, double> horizontalValueMapping, Func<T, double> verticalValueMapping, int horizontalNumberOfBins, int VerticalNumberOfBins, double horizontalBinSize, double verticalBinSize, double horizontalOffset, double verticalOffset) where T : I3DCoordinate
        {
            // the bins should be equally spaced, therefore can bin match based on the size of rectangular bins
            var horizontalIndex = (int)Math.Floor((horizontalValueMapping(point) - horizontalOffset)/ horizontalBinSize);
            // Floor, not truncation, keeps values just below the offset in bin -1 instead of bin
            // 0.
            var verticalIndex = (int)Math.Floor((verticalValueMapping(point) - verticalOffset) / verticalBinSize);

            // NB: values that are bigger than any bins are given an invalid bin index
            if (horizontalIndex >= horizontalNumberOfBins) { horizontalIndex = -1; }
            // Indices at or above the bin count become -1; indices below zero are kept as they
            // are.
            if (verticalIndex >= VerticalNumberOfBins) { verticalIndex = -1; }
            return (horizontalIndex, verticalIndex);
        }

        /// <summary>
        /// perform the binning
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataToBin"></param>
        /// <param name="binIndexCalculation"></param>
        /// <returns></returns>
        private static IDictionary<(int, int), ICollection<T>> ExecuteBinning<T>(this I3DPointSet<T> dataToBin, Func<T, (int, int)> binIndexCalculation) where T : I3DCoordinate
        {
            var binnedData = new Dictionary<(int, int), ICollection<T>>();
            foreach (var pt in dataToBin)
            {
                var binIndex = binIndexCalculation(pt);
                // Each bin is a HashSet, so a point equal to one already in the bin, by T's
                // equality, is stored only once.
                if (binnedData.Keys.Contains(binIndex)) { binnedData[binIndex].Add(pt); }
                else
                {
                    binnedData.Add(binIndex, new HashSet<T>());
                    binnedData[binIndex].Add(pt);
                }
            }
            return binnedData;
        }
        #endregion Binning of a point cloud

        #region Calculation of Bin Edges
        /// <summary>
        /// Calculate Bin Size
        /// </summary>
        /// <param name="minBinEdge"></param>
        /// <param name="maxBinEdge"></param>
        /// <param name="noOfBins"></param>
        /// <returns></returns>
        private static double CalculateBinSize(double minBinEdge, double maxBinEdge, int noOfBins)
        {
            // Ceiling(2) is an extension from UtilitiesLib.Extensions; the worked example above
            // assumes it rounds up to two decimal places.
            return ((maxBinEdge - minBinEdge) / noOfBins).Ceiling(2);
        }
        /// <summary>
        /// Calculate Bin edges
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="binWidth"></param>
        /// <param name="noOfBins"></param>
        /// <returns></returns>
        private static List<double> CalculateBinEdges(double minValue, double binWidth, int noOfBins)
        {
            // NB: n ranges gives n+1 points, so iterate this number of times (inclusive)
            var edges = new List<double>();
            var edgeProposal = minValue;
            // n bins need n + 1 edges, so the loop bound is inclusive; zero bins give just the
            // starting edge.
            for (int n = 0; n <= noOfBins; n++)
            {
                edges.Add(edgeProposal);
                // Edges are built by repeated addition, so rounding error in binWidth builds up
                // across the list.
                edgeProposal += binWidth;
            }
            return edges;
        }
        /// <summary>
        /// test if can pass fixed width bins from an ordered list of edges
        /// </summary>
        /// <param name="edges"></param>
        /// <param name="binSize"></param>
        /// <returns></returns>
        private static bool TryCalculateBinSize(IEnumerable<double> edges, out double binSize)
        {
            // Exact floating-point equality is used, so edges that are even in intent but differ
            // by rounding fall back to the variable-width search.
            if ((edges.ElementAt(1) - edges.ElementAt(0)) * (edges.Count() - 1) + edges.ElementAt(0) != edges.Last())
            {
                binSize = 0;
                return false;
            }
            binSize = edges.ElementAt(1) - edges.ElementAt(0);
            return true;
        }
        #endregion Calculation of Bin Edges
    }
}
