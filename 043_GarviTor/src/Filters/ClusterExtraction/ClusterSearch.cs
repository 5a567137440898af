/*
 * Groups a list of points into clusters. It builds an octree over the points at OctreeResolution
 * and asks the octree for a cluster number for each point, using MinimumPoints and Epsilon. It
 * then turns those numbers into one list per cluster.
 */
using GarviTor.General.Extensions;
using GarviTor.Spatial;
using GarviTor.Spatial.ClusterExtraction;
using GarviTor.Spatial.PCL.PCL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Filters.ClusterExtraction
{
    public class ClusterSearch<T>
        where T : IBasePoint
    {
        private readonly List<T> m_PointsetToCluster;
        public double Epsilon { get; set; } = 0.1;
        public int MinimumPoints { get; set; } = 2;
        public double OctreeResolution { get; set; } = 1.0;

        public ClusterSearch(List<T> pointsetToCluster)
        {
            m_PointsetToCluster = pointsetToCluster;
        }

        public bool Run(out List<List<T>> clusters, out string errorMessage, Action<string> progressUpdate = null)
        {
            int numberOfPoints = m_PointsetToCluster.Count;
            var assignment = new int[numberOfPoints];
            clusters = new List<List<T>>();

            var octree = new OctreeWithSearchFunctionsWrapper();
            if (!octree.BuildOctree(m_PointsetToCluster, OctreeResolution, progressUpdate, out errorMessage))
            {
                return false;
            }

            if (!octree.OctreeFindClusters(MinimumPoints, Epsilon, ref assignment, progressUpdate, ref errorMessage))
            {
                return false;
            }

            // The highest cluster number sets how many lists are made. Negative numbers mark
            // points that belong to no cluster, so a maximum below 0 means every point was left
            // out.
            var totalNumberOfClusters = assignment.Max();
            if (totalNumberOfClusters < 0)
            {
                // No clusters were found.  Return with success in this case.
                return true;
            }

            for (int i = 0; i <= totalNumberOfClusters; i++)
            {
                clusters.Add(new List<T>());
            }

            // Points keep their relative order within each cluster. For assignment [0,-1,1,0] the
            // result is two lists: the first holds points 0 and 3, the second holds point 2, and
            // point 1 is dropped.
            for (int i = 0; i < numberOfPoints; i++)
            {
                if (assignment[i] >= 0)
                    clusters[assignment[i]].Add(m_PointsetToCluster[i]);
            }

            return true;
        }
    }
}
