// Stands in for the nearest-neighbour search of the maker's native point-cloud library (a PCL
// wrapper DLL), which is not here: a plain k-d tree over a set of points, written in C#.
using System;
using System.Collections.Generic;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// A k-d tree over the points x[i], y[i], z[i] for the given point indices (all points when null).
	/// Searches return the indices the tree was built with.
	/// </summary>
	internal sealed class KdTree
	{
		private readonly double[] m_X, m_Y, m_Z;
		private readonly int[] m_Order;
		private readonly byte[] m_Axis;

		public int Count => m_Order.Length;

		public KdTree(double[] x, double[] y, double[] z, int[] indices = null, int count = -1)
		{
			m_X = x; m_Y = y; m_Z = z;
			if (indices == null)
			{
				m_Order = new int[count < 0 ? x.Length : count];
				for (int i = 0; i < m_Order.Length; i++)
					m_Order[i] = i;
			}
			else
			{
				m_Order = new int[count < 0 ? indices.Length : count];
				Array.Copy(indices, m_Order, m_Order.Length);
			}
			m_Axis = new byte[m_Order.Length];
			Build(0, m_Order.Length);
		}

		private double Coordinate(int point, int axis) => axis == 0 ? m_X[point] : axis == 1 ? m_Y[point] : m_Z[point];

		private void Build(int start, int end)
		{
			while (end - start > 1)
			{
				// Split on the widest axis at the median.
				double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue, minZ = double.MaxValue, maxZ = double.MinValue;
				for (int i = start; i < end; i++)
				{
					int p = m_Order[i];
					minX = Math.Min(minX, m_X[p]); maxX = Math.Max(maxX, m_X[p]);
					minY = Math.Min(minY, m_Y[p]); maxY = Math.Max(maxY, m_Y[p]);
					minZ = Math.Min(minZ, m_Z[p]); maxZ = Math.Max(maxZ, m_Z[p]);
				}
				double dx = maxX - minX, dy = maxY - minY, dz = maxZ - minZ;
				int axis = dx >= dy && dx >= dz ? 0 : dy >= dz ? 1 : 2;
				int mid = (start + end) / 2;
				Select(start, end - 1, mid, axis);
				m_Axis[mid] = (byte)axis;
				Build(start, mid);
				start = mid + 1;
			}
		}

		private void Select(int left, int right, int k, int axis)
		{
			while (right > left)
			{
				double pivot = Coordinate(m_Order[(left + right) / 2], axis);
				int i = left, j = right;
				while (i <= j)
				{
					while (Coordinate(m_Order[i], axis) < pivot) i++;
					while (Coordinate(m_Order[j], axis) > pivot) j--;
					if (i <= j)
					{
						(m_Order[i], m_Order[j]) = (m_Order[j], m_Order[i]);
						i++; j--;
					}
				}
				if (k <= j) right = j;
				else if (k >= i) left = i;
				else return;
			}
		}

		/// <summary>
		/// The k nearest points to (x, y, z), nearest first, with their squared distances.
		/// </summary>
		public int Nearest(double x, double y, double z, int k, int[] indices, double[] squaredDistances)
		{
			k = Math.Min(k, m_Order.Length);
			int found = 0;
			if (k > 0)
				Nearest(0, m_Order.Length, x, y, z, k, indices, squaredDistances, ref found);
			return found;
		}

		private void Nearest(int start, int end, double x, double y, double z, int k, int[] indices, double[] distances, ref int found)
		{
			if (end <= start)
				return;
			int mid = (start + end) / 2;
			int p = m_Order[mid];
			double dx = m_X[p] - x, dy = m_Y[p] - y, dz = m_Z[p] - z;
			Insert(p, dx * dx + dy * dy + dz * dz, k, indices, distances, ref found);
			if (end - start == 1)
				return;
			int axis = m_Axis[mid];
			double diff = (axis == 0 ? x : axis == 1 ? y : z) - Coordinate(p, axis);
			if (diff < 0)
			{
				Nearest(start, mid, x, y, z, k, indices, distances, ref found);
				if (found < k || diff * diff < distances[found - 1])
					Nearest(mid + 1, end, x, y, z, k, indices, distances, ref found);
			}
			else
			{
				Nearest(mid + 1, end, x, y, z, k, indices, distances, ref found);
				if (found < k || diff * diff < distances[found - 1])
					Nearest(start, mid, x, y, z, k, indices, distances, ref found);
			}
		}

		private static void Insert(int point, double distance, int k, int[] indices, double[] distances, ref int found)
		{
			if (found == k && distance >= distances[k - 1])
				return;
			int i = found < k ? found++ : k - 1;
			while (i > 0 && distances[i - 1] > distance)
			{
				indices[i] = indices[i - 1];
				distances[i] = distances[i - 1];
				i--;
			}
			indices[i] = point;
			distances[i] = distance;
		}

		/// <summary>
		/// All points within radius of (x, y, z), in no particular order.
		/// </summary>
		public void Radius(double x, double y, double z, double radius, List<int> result)
		{
			result.Clear();
			Radius(0, m_Order.Length, x, y, z, radius * radius, result);
		}

		private void Radius(int start, int end, double x, double y, double z, double squaredRadius, List<int> result)
		{
			while (end > start)
			{
				int mid = (start + end) / 2;
				int p = m_Order[mid];
				double dx = m_X[p] - x, dy = m_Y[p] - y, dz = m_Z[p] - z;
				if (dx * dx + dy * dy + dz * dz <= squaredRadius)
					result.Add(p);
				if (end - start == 1)
					return;
				int axis = m_Axis[mid];
				double diff = (axis == 0 ? x : axis == 1 ? y : z) - Coordinate(p, axis);
				if (diff <= 0 || diff * diff <= squaredRadius)
					Radius(start, mid, x, y, z, squaredRadius, result);
				if (diff >= 0 || diff * diff <= squaredRadius)
				{
					start = mid + 1;
					continue;
				}
				return;
			}
		}
	}
}
