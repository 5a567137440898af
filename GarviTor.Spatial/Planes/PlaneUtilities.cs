using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial.PCL;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;

namespace GarviTor.Spatial.Planes
{
	public static class PlaneUtilities
	{
		/// <summary>
		/// The unit normal of the least-squares plane through the points (3 x 1 column matrices):
		/// the direction in which they spread least.
		/// </summary>
		public static Vector3D GetBestFitPlaneNormal(List<Matrix<double>> points)
		{
			var x = points.Select(p => p[0, 0]).ToArray();
			var y = points.Select(p => p[1, 0]).ToArray();
			var z = points.Select(p => p[2, 0]).ToArray();
			var plane = LocalPlane.Fit(x, y, z, Enumerable.Range(0, x.Length).ToArray(), x.Length);
			return new Vector3D(plane.NormalX, plane.NormalY, plane.NormalZ);
		}
	}
}
