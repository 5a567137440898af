using MathsLib;
using PointsLib.Filtering;
using System;
using System.Collections.Generic;
namespace PointsLib.Filtering
{
    /// <summary>
    /// Factory class to create filters that can be used to filter point clouds.
    /// </summary>
    public static class FilteringFactory
    {        
        /// <summary>
        /// Creates a filter that can be used to filter points by their range (3D distance
        /// from the origin).
        /// </summary>
        /// <typeparam name="T">Type of the point to be filtered.</typeparam>
        /// <param name="threshold">The range threshold.</param>
        /// <param name="selection_rule">The selection rule applied to the range.</param>
        /// <returns>A instance of <see cref="FilterByRange{T}"/></returns>
        public static IPointFilter<T> CreateFilterByRange<T>(double threshold, FilterSelection selection_rule) where T : I3DCoordinate {
            // The filter only needs a 3D position, so any I3DCoordinate is accepted here; the
            // threshold is compared against the distance from the origin using the given selection
            // rule.
            return new FilterByRange<T>(threshold, selection_rule);
        }

        /// <summary>
        /// Creates a filter that can be used to filter points by their reflectance.
        /// </summary>
        /// <typeparam name="T">Type of point to be filtered.</typeparam>
        /// <param name="threshold">The reflectance threshold.</param>
        /// <param name="selection_rule">The selection rule applied to the reflectance.</param>
        /// <returns>A instance of <see cref="FilterByReflectance{T}"/></returns>
        public static IPointFilter<T> CreateFilterByReflectance<T>(double threshold, FilterSelection selection_rule) where T : ILaserPoint {
            // Reflectance filtering needs laser attributes, hence the ILaserPoint constraint
            // rather than a bare coordinate.
            return new FilterByReflectance<T>(threshold, selection_rule);
        }

        /// <summary>
        /// Creates a filter that can be used to filter points by their scaled reflectance.
        /// </summary>
        /// <typeparam name="T">Type of point to be filtered.</typeparam>
        /// <param name="scaled_threshold">The scaled reflectance threshold.</param>
        /// <param name="selection_rule">The selection rule applied to the scaled reflectance.</param>
        /// <returns>A instance of <see cref="FilterByScaledReflectance{T}"/></returns>
        public static IPointFilter<T> CreateFilterByScaledReflectance<T>(double scaled_threshold, FilterSelection selection_rule) where T : ILaserPoint {
            // The threshold is on the scaled reflectance, so callers must pass a value in the
            // scaled units, not a raw reflectance value.
            return new FilterByScaledReflectance<T>(scaled_threshold, selection_rule);
        }

        /// <summary>
        /// Creates a filter that can be used to filter points by the echos return.
        /// </summary>
        /// <typeparam name="T">Type of the point to be filtered.</typeparam>
        /// <param name="echos">The echos to be select in the filter</param>
        /// <returns>A instance of <see cref="FilterByEcho{T}"/></returns>
        public static IPointFilter<T> CreateFilterByEcho<T>(IEnumerable<LaserEcho> echos) where T : ILaserPoint {
            // The echo collection is passed through unchanged; any validation of empty or
            // duplicate echoes is left to the filter itself.
            return new FilterByEcho<T>(echos);
        }

        /// <summary>
        /// Creates a filter that can be used to filter points by their Deviation Score.
        /// </summary>
        /// <typeparam name="T">Type of point to be filtered.</typeparam>
        /// <param name="scaled_threshold">The deviation score threshold.</param>
        /// <param name="selection_rule">The selection rule applied to the deviation score.</param>
        /// <returns>A instance of <see cref="FilterByDeviation{T}"/></returns>
        public static IPointFilter<T> CreateFilterByDeviation<T>(double scaled_threshold, FilterSelection selection_rule) where T : ILaserPoint {
            // The threshold is applied to the deviation score and needs ILaserPoint, not just a
            // coordinate.
            return new FilterByDeviation<T>(scaled_threshold, selection_rule);
        }

        /// <summary>
        /// Creates a filter that can be used to filter points by searching for a number of 
        /// neighbours with a certain radius. If the point has less neighbours than the
        /// minimum_neighbours count with the given radius then the point is flagged as
        /// 'disolated'.
        /// </summary>
        /// <typeparam name="T">Type of point to be filtered.</typeparam>
        /// <param name="minimum_neighbours">Minimum amount of neighbours to be considered.</param>
        /// <param name="search_radius">Neighbour search radius.</param>
        /// <param name="partition_scale">Scale at which to partition points.</param>
        /// <returns>A instance of <see cref="FilterByNearestNeighbours{T}"/></returns>
        public static IPointFilter<T> CreateFilterByFilterByNearestNeighbours<T>(int minimum_neighbours, double search_radius, double partition_scale) where T : I3DCoordinate {
            // The partition scale sets the cell size of the spatial index used for the neighbour
            // search and is independent of the search radius.
            return new FilterByNearestNeighbours<T>(minimum_neighbours, search_radius, partition_scale);
        }

        /// <summary>
        /// Creates a filter that can be used to filter points by the angle between the normal
        /// of the surface fitted to each point's neighbours and the given facing direction.
        /// </summary>
        /// <typeparam name="T">Type of point to be filtered.</typeparam>
        /// <param name="minimum_neighbours">Minimum amount of neighbours to be considered.</param>
        /// <param name="search_radius">Neighbour search radius.</param>
        /// <param name="partition_scale">Scale at which to partition points.</param>
        /// <param name="facing">The direction the normals are compared against.</param>
        /// <param name="threshold_angle">The angular threshold.</param>
        /// <param name="selection_rule">The selection rule applied to the angle.</param>
        /// <returns>A instance of <see cref="FilterByNormals{T}"/></returns>
		public static IPointFilter<T> CreateFilterByNormals<T>(int minimum_neighbours, double search_radius, double partition_scale, Vector3d facing, Angle threshold_angle, FilterSelection selection_rule) where T : I3DCoordinate {
			// All argument checks happen in the FilterByNormals constructor, so invalid values
			// throw here when the filter is created, not when it runs.
			return new FilterByNormals<T>(minimum_neighbours, search_radius, partition_scale, facing, threshold_angle, selection_rule);
		}
    }
}
