// Stands in for the normal and plane estimation of the maker's native point-cloud library (a PCL
// wrapper DLL), which is not here: a principal component fit of a neighbourhood, written in C#.
using System;
using System.Collections.Generic;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// The least-squares plane of a neighbourhood: its centroid, its unit normal (the direction of
	/// least spread) and the eigenvalues of its covariance, smallest first.
	/// </summary>
	internal struct LocalPlane
	{
		/// <summary>
		/// Weighted mean of the neighbourhood; all three stay zero when the total weight is not
		/// above zero.
		/// </summary>
		public double CentroidX, CentroidY, CentroidZ;
		public double NormalX, NormalY, NormalZ;
		/// <summary>
		/// Eigenvalues of the covariance divided by the total weight, so each is the weighted
		/// variance along one principal axis; Smallest is the spread across the plane.
		/// </summary>
		public double Smallest, Middle, Largest;

		/// <summary>
		/// Perpendicular distance from the plane through the centroid, given a unit normal; a plane
		/// left all zero gives zero.
		/// </summary>
		public double DistanceTo(double x, double y, double z) =>
			Math.Abs((x - CentroidX) * NormalX + (y - CentroidY) * NormalY + (z - CentroidZ) * NormalZ);

		/// <summary>
		/// weights[i] goes with indices[i], and only the first count entries are read, so buffers
		/// longer than count can be passed.
		/// </summary>
		public static LocalPlane Fit(double[] x, double[] y, double[] z, IReadOnlyList<int> indices, int count, double[] weights = null)
		{
			var plane = new LocalPlane();
			double total = 0;
			for (int i = 0; i < count; i++)
			{
				double w = weights == null ? 1 : weights[i];
				int p = indices[i];
				plane.CentroidX += w * x[p]; plane.CentroidY += w * y[p]; plane.CentroidZ += w * z[p];
				total += w;
			}
			// A zero total, as with count 0, returns the all-zero plane before any division by it.
			if (total <= 0)
				return plane;
			plane.CentroidX /= total; plane.CentroidY /= total; plane.CentroidZ /= total;

			var c = new double[3, 3];
			for (int i = 0; i < count; i++)
			{
				double w = weights == null ? 1 : weights[i];
				int p = indices[i];
				double dx = x[p] - plane.CentroidX, dy = y[p] - plane.CentroidY, dz = z[p] - plane.CentroidZ;
				c[0, 0] += w * dx * dx; c[0, 1] += w * dx * dy; c[0, 2] += w * dx * dz;
				c[1, 1] += w * dy * dy; c[1, 2] += w * dy * dz; c[2, 2] += w * dz * dz;
			}
			// Only the upper triangle was summed; the covariance is symmetric, so the lower one is
			// copied.
			c[1, 0] = c[0, 1]; c[2, 0] = c[0, 2]; c[2, 1] = c[1, 2];
			for (int r = 0; r < 3; r++)
				for (int k = 0; k < 3; k++)
					c[r, k] /= total;

			SymmetricEigen(c, out var values, out var vectors);
			int smallest = 0, largest = 0;
			for (int i = 1; i < 3; i++)
			{
				if (values[i] < values[smallest]) smallest = i;
				if (values[i] > values[largest]) largest = i;
			}
			// Indices 0, 1 and 2 sum to 3: values (2, 5, 1) give smallest 2, largest 1, middle 0.
			// If no value differs from the first, both are 0 and middle is set to 1.
			int middle = 3 - smallest - largest;
			if (smallest == largest)
				middle = (smallest + 1) % 3;
			plane.Smallest = values[smallest]; plane.Middle = values[middle]; plane.Largest = values[largest];
			// Eigenvectors are columns, so the normal is the column of the smallest eigenvalue,
			// rescaled to unit length.
			plane.NormalX = vectors[0, smallest]; plane.NormalY = vectors[1, smallest]; plane.NormalZ = vectors[2, smallest];
			double n = Math.Sqrt(plane.NormalX * plane.NormalX + plane.NormalY * plane.NormalY + plane.NormalZ * plane.NormalZ);
			if (n > 0)
			{
				plane.NormalX /= n; plane.NormalY /= n; plane.NormalZ /= n;
			}
			return plane;
		}

		/// <summary>
		/// Jacobi rotations on a symmetric 3 x 3 matrix: eigenvalues and eigenvectors (as columns).
		/// </summary>
		public static void SymmetricEigen(double[,] matrix, out double[] values, out double[,] vectors)
		{
			// Works on a copy; each rotation zeroes a[p, q] on both sides of a, and the same
			// rotations build up in vectors, for at most 50 sweeps.
			var a = (double[,])matrix.Clone();
			vectors = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
			for (int sweep = 0; sweep < 50; sweep++)
			{
				double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
				if (off < 1e-300)
					break;
				for (int p = 0; p < 2; p++)
				{
					for (int q = p + 1; q < 3; q++)
					{
						if (Math.Abs(a[p, q]) < 1e-300)
							continue;
						double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
						double t = Math.Sign(theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
						// Sign(0) is 0, which would give no rotation; equal diagonal entries need
						// a 45° turn, whose tangent is 1.
						if (theta == 0) t = 1;
						double cs = 1 / Math.Sqrt(t * t + 1), sn = t * cs;
						for (int k = 0; k < 3; k++)
						{
							double akp = a[k, p], akq = a[k, q];
							a[k, p] = cs * akp - sn * akq;
							a[k, q] = sn * akp + cs * akq;
						}
						for (int k = 0; k < 3; k++)
						{
							double apk = a[p, k], aqk = a[q, k];
							a[p, k] = cs * apk - sn * aqk;
							a[q, k] = sn * apk + cs * aqk;
						}
						for (int k = 0; k < 3; k++)
						{
							double vkp = vectors[k, p], vkq = vectors[k, q];
							vectors[k, p] = cs * vkp - sn * vkq;
							vectors[k, q] = sn * vkp + cs * vkq;
						}
					}
				}
			}
			values = new[] { a[0, 0], a[1, 1], a[2, 2] };
		}
	}
}
