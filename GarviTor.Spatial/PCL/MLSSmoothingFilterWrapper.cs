// Stands in for the moving least squares smoothing filter of the maker's native point-cloud library
// (a PCL wrapper DLL), which is not here: computed in C# over a k-d tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarviTor.Spatial.PCL
{
	public static class MLSSmoothingFilterWrapper
	{
		/// <summary>
		/// Moves each point onto the plane fitted, with Gaussian weights, to the points within
		/// searchRadius. Points with fewer than three such points are dropped: the arrays come back
		/// holding the smoothed points kept, and indices their positions in the arrays given.
		/// </summary>
		public static void ApplyMLSSmoothingFilter(ref double[] xValues, ref double[] yValues, ref double[] zValues, int numberOfPoints,
			double searchRadius, out int[] indices)
		{
			double[] x = xValues, y = yValues, z = zValues;
			var tree = new KdTree(x, y, z, null, numberOfPoints);
			var smoothed = new (double x, double y, double z)?[numberOfPoints];
			double h2 = searchRadius * searchRadius;
			Parallel.For(0, numberOfPoints, () => (new List<int>(), new List<double>()), (i, _, buffers) =>
			{
				var (neighbours, weights) = buffers;
				tree.Radius(x[i], y[i], z[i], searchRadius, neighbours);
				if (neighbours.Count < 3)
					return buffers;
				weights.Clear();
				foreach (var n in neighbours)
				{
					double dx = x[n] - x[i], dy = y[n] - y[i], dz = z[n] - z[i];
					weights.Add(Math.Exp(-(dx * dx + dy * dy + dz * dz) / h2));
				}
				var plane = LocalPlane.Fit(x, y, z, neighbours, neighbours.Count, weights.ToArray());
				double d = (x[i] - plane.CentroidX) * plane.NormalX + (y[i] - plane.CentroidY) * plane.NormalY + (z[i] - plane.CentroidZ) * plane.NormalZ;
				smoothed[i] = (x[i] - d * plane.NormalX, y[i] - d * plane.NormalY, z[i] - d * plane.NormalZ);
				return buffers;
			}, _ => { });

			indices = Enumerable.Range(0, numberOfPoints).Where(i => smoothed[i].HasValue).ToArray();
			xValues = indices.Select(i => smoothed[i].Value.x).ToArray();
			yValues = indices.Select(i => smoothed[i].Value.y).ToArray();
			zValues = indices.Select(i => smoothed[i].Value.z).ToArray();
		}
	}
}
