// Stands in for the convex hull filter of the maker's native point-cloud library (a PCL wrapper
// DLL), which is not here: a 3D quickhull computed in C#.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// Finds the points on the convex hull of a set of 3D points.
	/// </summary>
	public class ConvexHullFilterWrapper
	{
		private sealed class Face
		{
			public int A, B, C;
			public double NX, NY, NZ, Offset;
			public List<int> Outside = new List<int>();
			public bool Alive = true;
		}

		private double[] m_Points;
		private double m_Epsilon;
		private readonly List<Face> m_Faces = new List<Face>();
		private readonly Dictionary<(int, int), Face> m_EdgeOwners = new Dictionary<(int, int), Face>();

		/// <summary>
		/// xyzValues holds pointCount points as x, y, z in turn; hullIndices receives the indices of
		/// the points that are corners of their convex hull, ascending.
		/// </summary>
		public bool ApplyFilter(double[] xyzValues, int pointCount, PCLFilter.MessageReporter messageReporter, PCLFilter.ProgressReporter progressReporter,
			out int[] hullIndices, out int hullIndexCount, out string errorMessage)
		{
			hullIndices = Array.Empty<int>();
			hullIndexCount = 0;
			if (xyzValues == null || pointCount < 4 || xyzValues.Length < pointCount * 3)
			{
				errorMessage = "A convex hull needs at least 4 points, given as x, y, z in turn.";
				return false;
			}
			m_Points = xyzValues;
			m_Faces.Clear();
			m_EdgeOwners.Clear();
			double scale = 0;
			for (int i = 0; i < pointCount * 3; i++)
				scale = Math.Max(scale, Math.Abs(xyzValues[i]));
			m_Epsilon = 1e-12 * Math.Max(scale, 1e-300) * 3;

			if (!InitialTetrahedron(pointCount, out errorMessage))
				return false;
			var pending = new Queue<Face>(m_Faces.Where(f => f.Outside.Count > 0));
			while (pending.Count > 0)
			{
				var face = pending.Dequeue();
				if (!face.Alive || face.Outside.Count == 0)
					continue;
				int eye = face.Outside.OrderByDescending(p => Distance(face, p)).First();
				foreach (var created in AddPoint(face, eye))
					if (created.Outside.Count > 0)
						pending.Enqueue(created);
			}

			hullIndices = m_Faces.Where(f => f.Alive).SelectMany(f => new[] { f.A, f.B, f.C }).Distinct().OrderBy(i => i).ToArray();
			hullIndexCount = hullIndices.Length;
			messageReporter?.Invoke($"Convex hull: {hullIndexCount:n0} of {pointCount:n0} points.");
			errorMessage = string.Empty;
			return true;
		}

		private double X(int p) => m_Points[3 * p];
		private double Y(int p) => m_Points[3 * p + 1];
		private double Z(int p) => m_Points[3 * p + 2];

		private double Distance(Face f, int p) => f.NX * X(p) + f.NY * Y(p) + f.NZ * Z(p) - f.Offset;

		private Face MakeFace(int a, int b, int c)
		{
			double ux = X(b) - X(a), uy = Y(b) - Y(a), uz = Z(b) - Z(a);
			double vx = X(c) - X(a), vy = Y(c) - Y(a), vz = Z(c) - Z(a);
			double nx = uy * vz - uz * vy, ny = uz * vx - ux * vz, nz = ux * vy - uy * vx;
			double length = Math.Sqrt(nx * nx + ny * ny + nz * nz);
			if (length > 0)
			{
				nx /= length; ny /= length; nz /= length;
			}
			var face = new Face { A = a, B = b, C = c, NX = nx, NY = ny, NZ = nz, Offset = nx * X(a) + ny * Y(a) + nz * Z(a) };
			m_Faces.Add(face);
			m_EdgeOwners[(a, b)] = face;
			m_EdgeOwners[(b, c)] = face;
			m_EdgeOwners[(c, a)] = face;
			return face;
		}

		private bool InitialTetrahedron(int count, out string errorMessage)
		{
			int minX = 0, maxX = 0;
			for (int i = 1; i < count; i++)
			{
				if (X(i) < X(minX)) minX = i;
				if (X(i) > X(maxX)) maxX = i;
			}
			int a = minX, b = maxX;
			if (a == b)
			{
				// All share one x: take the pair furthest apart from the first point instead.
				b = Enumerable.Range(0, count).OrderByDescending(i => Sq(X(i) - X(a), Y(i) - Y(a), Z(i) - Z(a))).First();
			}
			double lx = X(b) - X(a), ly = Y(b) - Y(a), lz = Z(b) - Z(a);
			int c = Enumerable.Range(0, count).OrderByDescending(i =>
			{
				double dx = X(i) - X(a), dy = Y(i) - Y(a), dz = Z(i) - Z(a);
				return Sq(dy * lz - dz * ly, dz * lx - dx * lz, dx * ly - dy * lx);
			}).First();
			var baseFace = MakeFace(a, b, c);
			int d = Enumerable.Range(0, count).OrderByDescending(i => Math.Abs(Distance(baseFace, i))).First();
			m_Faces.Clear();
			m_EdgeOwners.Clear();
			if (Math.Abs(Distance(baseFace, d)) <= m_Epsilon || baseFace.NX == 0 && baseFace.NY == 0 && baseFace.NZ == 0)
			{
				errorMessage = "The points lie in one plane, so they have no 3D convex hull.";
				return false;
			}
			// Orient the faces outward, away from the fourth corner.
			if (Distance(baseFace, d) > 0)
				(b, c) = (c, b);
			var faces = new[] { MakeFace(a, b, c), MakeFace(a, d, b), MakeFace(b, d, c), MakeFace(c, d, a) };
			for (int i = 0; i < count; i++)
			{
				if (i == a || i == b || i == c || i == d)
					continue;
				foreach (var face in faces)
				{
					if (Distance(face, i) > m_Epsilon)
					{
						face.Outside.Add(i);
						break;
					}
				}
			}
			errorMessage = string.Empty;
			return true;
		}

		private static double Sq(double x, double y, double z) => x * x + y * y + z * z;

		/// <summary>
		/// Removes the faces the eye point sees, closes the hole with faces to the eye, and hands
		/// the removed faces' outside points to the new faces.
		/// </summary>
		private List<Face> AddPoint(Face start, int eye)
		{
			var visible = new List<Face> { start };
			var seen = new HashSet<Face> { start };
			var horizon = new List<(int, int)>();
			for (int i = 0; i < visible.Count; i++)
			{
				var face = visible[i];
				foreach (var (u, v) in new[] { (face.A, face.B), (face.B, face.C), (face.C, face.A) })
				{
					var neighbour = m_EdgeOwners[(v, u)];
					if (seen.Contains(neighbour))
						continue;
					if (Distance(neighbour, eye) > m_Epsilon)
					{
						seen.Add(neighbour);
						visible.Add(neighbour);
					}
					else
						horizon.Add((u, v));
				}
			}
			var orphans = new List<int>();
			foreach (var face in visible)
			{
				face.Alive = false;
				orphans.AddRange(face.Outside);
				face.Outside = new List<int>();
			}
			var created = horizon.Select(edge => MakeFace(edge.Item1, edge.Item2, eye)).ToList();
			foreach (var p in orphans)
			{
				if (p == eye)
					continue;
				foreach (var face in created)
				{
					if (Distance(face, p) > m_Epsilon)
					{
						face.Outside.Add(p);
						break;
					}
				}
			}
			return created;
		}
	}
}
