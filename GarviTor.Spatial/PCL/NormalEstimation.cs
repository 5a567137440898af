// Stands in for the normal estimation of the maker's native point-cloud library (a PCL wrapper
// DLL), which is not here: each normal is the direction of least spread of the point's
// neighbourhood, computed in C#.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarviTor.Spatial.PCL
{
	internal static class NormalEstimation
	{
		/// <summary>
		/// Unit normals for the given points from their k nearest neighbours (or, when radius is
		/// above zero, the neighbours within radius), turned to face the origin as the viewpoint.
		/// A point with fewer than three neighbours gets a NaN normal.
		/// </summary>
		public static void Compute(double[] x, double[] y, double[] z, int[] points, int k, double radius,
			out double[] normalX, out double[] normalY, out double[] normalZ)
		{
			var tree = new KdTree(x, y, z, points);
			int count = points?.Length ?? x.Length;
			var nx = new double[count];
			var ny = new double[count];
			var nz = new double[count];
			Parallel.For(0, count, () => (new int[System.Math.Max(k, 1)], new double[System.Math.Max(k, 1)], new List<int>()), (i, _, buffers) =>
			{
				int p = points == null ? i : points[i];
				IReadOnlyList<int> neighbours;
				int found;
				if (radius > 0)
				{
					tree.Radius(x[p], y[p], z[p], radius, buffers.Item3);
					neighbours = buffers.Item3;
					found = buffers.Item3.Count;
				}
				else
				{
					found = tree.Nearest(x[p], y[p], z[p], k, buffers.Item1, buffers.Item2);
					neighbours = buffers.Item1;
				}
				if (found < 3)
				{
					nx[i] = ny[i] = nz[i] = double.NaN;
					return buffers;
				}
				var plane = LocalPlane.Fit(x, y, z, neighbours, found);
				double a = plane.NormalX, b = plane.NormalY, c = plane.NormalZ;
				// Face the viewpoint at the origin.
				if (a * -x[p] + b * -y[p] + c * -z[p] < 0)
				{
					a = -a; b = -b; c = -c;
				}
				nx[i] = a; ny[i] = b; nz[i] = c;
				return buffers;
			}, _ => { });
			normalX = nx; normalY = ny; normalZ = nz;
		}
	}
}
