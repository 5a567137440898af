// Stands in for the octree of the maker's native point-cloud library (a PCL wrapper DLL), which is
// not here: a voxel grid of 2^TreeDepth cells per axis computed in C#, with the searches the tools call.
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial.ClusterExtraction;

namespace GarviTor.Spatial.PCL.PCL
{
	/// <summary>
	/// Points indexed by the leaf voxel (cube of side Resolution) holding them. The voxel grid
	/// starts at the minimum corner of the bounding box, which is the points' own extents unless
	/// DefineBoundingBox set one first, so two octrees built on one box and resolution share voxel
	/// indices. Points outside a defined box are left out.
	/// </summary>
	public class OctreeWithSearchFunctionsWrapper
	{
		private ThreeDRange m_DefinedBoundingBox;
		private ThreeDRange m_BoundingBox;
		private double[] m_X, m_Y, m_Z;
		private readonly Dictionary<(uint, uint, uint), List<int>> m_Voxels = new Dictionary<(uint, uint, uint), List<int>>();
		private int[] m_MostRecentVoxelSearch = Array.Empty<int>();

		public double Resolution { get; private set; }

		public uint TreeDepth { get; private set; }

		/// <summary>The number of occupied leaf voxels.</summary>
		public uint LeafCount => (uint)m_Voxels.Count;

		public uint NumberOfPoints { get; private set; }

		public void DefineBoundingBox(ThreeDRange extents)
		{
			m_DefinedBoundingBox = extents;
		}

		public bool BuildOctree(double[] xValues, double[] yValues, double[] zValues, int pointCount, double resolution, Action<string> progressUpdate)
		{
			return Build(xValues, yValues, zValues, pointCount, resolution, progressUpdate, out _);
		}

		public bool BuildOctree<T>(List<T> points, double resolution, Action<string> progressUpdate, out string errorMessage)
			where T : IBasePoint
		{
			if (points == null)
			{
				errorMessage = "No points given to build the octree from.";
				return false;
			}
			return Build(points.Select(p => p.X).ToArray(), points.Select(p => p.Y).ToArray(), points.Select(p => p.Z).ToArray(),
				points.Count, resolution, progressUpdate, out errorMessage);
		}

		private bool Build(double[] x, double[] y, double[] z, int pointCount, double resolution, Action<string> progressUpdate, out string errorMessage)
		{
			if (!(resolution > 0) || x == null || y == null || z == null || pointCount < 0 ||
				pointCount > x.Length || pointCount > y.Length || pointCount > z.Length)
			{
				errorMessage = "The octree needs a resolution above zero and x, y and z values for every point.";
				return false;
			}
			m_X = x; m_Y = y; m_Z = z;
			Resolution = resolution;
			m_Voxels.Clear();
			NumberOfPoints = 0;
			var box = m_DefinedBoundingBox ?? ThreeDRange.Create(x.Take(pointCount).ToList(), y.Take(pointCount).ToList(), z.Take(pointCount).ToList());
			m_BoundingBox = box;
			double extent = Math.Max(box.XMax - box.XMin, Math.Max(box.YMax - box.YMin, box.ZMax - box.ZMin));
			double cells = Math.Floor(Math.Max(extent, 0) / resolution) + 1;
			TreeDepth = (uint)Math.Max(1, Math.Ceiling(Math.Log2(cells)));

			for (int i = 0; i < pointCount; i++)
			{
				if (!VoxelOf(x[i], y[i], z[i], out var key))
					continue;
				if (!m_Voxels.TryGetValue(key, out var list))
					m_Voxels[key] = list = new List<int>();
				list.Add(i);
				NumberOfPoints++;
			}
			progressUpdate?.Invoke($"Octree built: {NumberOfPoints:n0} points in {LeafCount:n0} voxels of {resolution} (depth {TreeDepth}).");
			errorMessage = string.Empty;
			return true;
		}

		private bool VoxelOf(double x, double y, double z, out (uint, uint, uint) key)
		{
			key = default;
			if (m_BoundingBox == null)
				return false;
			double cells = Math.Pow(2, TreeDepth);
			double fx = Math.Floor((x - m_BoundingBox.XMin) / Resolution), fy = Math.Floor((y - m_BoundingBox.YMin) / Resolution), fz = Math.Floor((z - m_BoundingBox.ZMin) / Resolution);
			if (fx < 0 || fy < 0 || fz < 0 || fx >= cells || fy >= cells || fz >= cells ||
				!m_BoundingBox.IsPointWithinExtents(x, y, z))
				return false;
			key = ((uint)fx, (uint)fy, (uint)fz);
			return true;
		}

		private IEnumerable<KeyValuePair<(uint, uint, uint), List<int>>> Occupied(uint threshold) =>
			m_Voxels.Where(v => v.Value.Count >= Math.Max(threshold, 1)).OrderBy(v => v.Key);

		/// <summary>
		/// The indices of the voxels with at least occupiedThreshold points, their point counts, and
		/// the total of those counts.
		/// </summary>
		public bool GetOccupiedVoxelIndices(uint occupiedThreshold, ref uint[] voxelIndicesX, ref uint[] voxelIndicesY, ref uint[] voxelIndicesZ,
			ref int[] containedPointsCount, ref int totalNumberOfContainedPoints, ref int numberOfOccupiedVoxelsFound)
		{
			if (m_X == null)
				return false;
			var occupied = Occupied(occupiedThreshold).ToList();
			voxelIndicesX = occupied.Select(v => v.Key.Item1).ToArray();
			voxelIndicesY = occupied.Select(v => v.Key.Item2).ToArray();
			voxelIndicesZ = occupied.Select(v => v.Key.Item3).ToArray();
			containedPointsCount = occupied.Select(v => v.Value.Count).ToArray();
			totalNumberOfContainedPoints = containedPointsCount.Sum();
			numberOfOccupiedVoxelsFound = occupied.Count;
			return true;
		}

		/// <summary>
		/// Writes the indices of the points in voxel (x, y, z) to the start of pointIndices (grown
		/// when too short) and their number to pointCount.
		/// </summary>
		public bool GetPointsInVoxel(uint voxelIndexX, uint voxelIndexY, uint voxelIndexZ, ref int[] pointIndices, ref int pointCount)
		{
			pointCount = 0;
			if (!m_Voxels.TryGetValue((voxelIndexX, voxelIndexY, voxelIndexZ), out var points))
				return false;
			if (pointIndices == null || pointIndices.Length < points.Count)
				pointIndices = new int[points.Count];
			points.CopyTo(pointIndices);
			pointCount = points.Count;
			return true;
		}

		/// <summary>
		/// The centres of all occupied voxels.
		/// </summary>
		public bool GetOccupiedVoxelCentres(ref double[] centreXValues, ref double[] centreYValues, ref double[] centreZValues, ref int centreCount)
		{
			if (m_X == null)
				return false;
			var keys = Occupied(1).Select(v => v.Key).ToList();
			centreXValues = keys.Select(k => m_BoundingBox.XMin + (k.Item1 + 0.5) * Resolution).ToArray();
			centreYValues = keys.Select(k => m_BoundingBox.YMin + (k.Item2 + 0.5) * Resolution).ToArray();
			centreZValues = keys.Select(k => m_BoundingBox.ZMin + (k.Item3 + 0.5) * Resolution).ToArray();
			centreCount = keys.Count;
			return true;
		}

		/// <summary>
		/// Whether the voxel holding (x, y, z) has at least occupiedThreshold points; its point
		/// indices are kept for GetIndicesInMostRecentVoxelSearch and their number written to
		/// pointCount.
		/// </summary>
		public bool CheckVoxelOccupancyAndStore(double x, double y, double z, uint occupiedThreshold, ref int pointCount)
		{
			m_MostRecentVoxelSearch = VoxelOf(x, y, z, out var key) && m_Voxels.TryGetValue(key, out var points) ? points.ToArray() : Array.Empty<int>();
			pointCount = m_MostRecentVoxelSearch.Length;
			return pointCount > 0 && pointCount >= occupiedThreshold;
		}

		/// <summary>
		/// The first pointCount point indices kept by the last CheckVoxelOccupancyAndStore.
		/// </summary>
		public void GetIndicesInMostRecentVoxelSearch(int pointCount, ref int[] indices)
		{
			indices = m_MostRecentVoxelSearch.Take(pointCount).ToArray();
		}

		public bool CountOccupiedVoxels(uint occupiedThreshold, ref int occupiedVoxelCount)
		{
			if (m_X == null)
				return false;
			occupiedVoxelCount = Occupied(occupiedThreshold).Count();
			return true;
		}

		/// <summary>
		/// Density-based clustering of the points: a point with at least minimumPoints points
		/// (itself included) within epsilon is a core point, clusters are the core points reachable
		/// from one another plus the points within epsilon of them. assignment receives each point's
		/// cluster id from 0, or -1 for noise.
		/// </summary>
		public bool OctreeFindClusters(int minimumPoints, double epsilon, ref int[] assignment, Action<string> progressUpdate, ref string errorMessage)
		{
			if (m_X == null || !(epsilon > 0))
			{
				errorMessage = m_X == null ? "The octree has not been built." : "The cluster distance must be above zero.";
				return false;
			}
			int count = (int)NumberOfPoints;
			var indexed = m_Voxels.Values.SelectMany(v => v).OrderBy(i => i).ToArray();
			var tree = new KdTree(m_X, m_Y, m_Z, indexed);
			int size = indexed.Length == 0 ? 0 : indexed.Max() + 1;
			if (assignment == null || assignment.Length < size)
				assignment = new int[size];
			const int unvisited = -2;
			for (int i = 0; i < assignment.Length; i++)
				assignment[i] = -1;
			foreach (var i in indexed)
				assignment[i] = unvisited;

			var neighbours = new List<int>();
			var queue = new Queue<int>();
			int cluster = 0;
			foreach (var seed in indexed)
			{
				if (assignment[seed] != unvisited)
					continue;
				tree.Radius(m_X[seed], m_Y[seed], m_Z[seed], epsilon, neighbours);
				if (neighbours.Count < minimumPoints)
				{
					assignment[seed] = -1;
					continue;
				}
				assignment[seed] = cluster;
				foreach (var n in neighbours)
					queue.Enqueue(n);
				while (queue.Count > 0)
				{
					int p = queue.Dequeue();
					if (assignment[p] == -1)
						assignment[p] = cluster;
					if (assignment[p] != unvisited)
						continue;
					assignment[p] = cluster;
					tree.Radius(m_X[p], m_Y[p], m_Z[p], epsilon, neighbours);
					if (neighbours.Count >= minimumPoints)
						foreach (var n in neighbours)
							queue.Enqueue(n);
				}
				cluster++;
			}
			progressUpdate?.Invoke($"{cluster:n0} clusters found among {count:n0} points.");
			return true;
		}
	}
}
