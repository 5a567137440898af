// Stands in for the maker's native point-cloud library (a PCL wrapper DLL), which is not here: its
// normal estimation and ICP registration are computed in C#.
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial.ICP;

namespace GarviTor.Spatial.PCL
{
	public static class DllWrapper
	{
		/// <summary>
		/// Unit normals from each point's neighboursToSearch nearest neighbours, facing the origin.
		/// </summary>
		public static bool CalculateNormals(double[] xValues, double[] yValues, double[] zValues, uint neighboursToSearch,
			out double[] normalsX, out double[] normalsY, out double[] normalsZ, out string errorMessage)
		{
			normalsX = normalsY = normalsZ = null;
			if (xValues == null || yValues == null || zValues == null || xValues.Length != yValues.Length || xValues.Length != zValues.Length)
			{
				errorMessage = "The x, y and z arrays must be given and of the same length.";
				return false;
			}
			if (neighboursToSearch < 3)
			{
				errorMessage = "At least 3 neighbours are needed to estimate a normal.";
				return false;
			}
			try
			{
				NormalEstimation.Compute(xValues, yValues, zValues, null, (int)neighboursToSearch, 0, out normalsX, out normalsY, out normalsZ);
			}
			catch (Exception ex)
			{
				errorMessage = "Normal estimation failed: " + ex.Message;
				return false;
			}
			errorMessage = string.Empty;
			return true;
		}

		public static bool CalculateNormals(double[] xValues, double[] yValues, double[] zValues, uint neighboursToSearch,
			out List<GeoXYZDataPoint> normals, out string errorMessage)
		{
			normals = null;
			if (!CalculateNormals(xValues, yValues, zValues, neighboursToSearch, out var nx, out var ny, out var nz, out errorMessage))
				return false;
			normals = nx.Select((x, i) => new GeoXYZDataPoint(x, ny[i], nz[i])).ToList();
			return true;
		}

		public static bool CalculateNormals(List<PointCloudPoint> cloud, uint neighboursToSearch, out List<GeoXYZDataPoint> normals, out string errorMessage)
		{
			if (cloud == null)
			{
				normals = null;
				errorMessage = "No point cloud given.";
				return false;
			}
			return CalculateNormals(cloud.Select(p => p.X).ToArray(), cloud.Select(p => p.Y).ToArray(), cloud.Select(p => p.Z).ToArray(),
				neighboursToSearch, out normals, out errorMessage);
		}

		/// <summary>
		/// Registers the comparison points to the reference points; results.Transformation takes the
		/// comparison points onto the reference. False when ICP cannot run or pair the points.
		/// </summary>
		public static bool ICP3D(double[] xValuesReference, double[] yValuesReference, double[] zValuesReference,
			double[] xValuesComparison, double[] yValuesComparison, double[] zValuesComparison,
			ICPOptions options, out ICPResults results, bool verbose = false)
		{
			bool success = IterativeClosestPoint.Register(xValuesReference, yValuesReference, zValuesReference,
				xValuesComparison, yValuesComparison, zValuesComparison, options, out results, out var errorMessage);
			if (verbose)
				Console.WriteLine(success ? $"ICP fitness score {results.FitnessScore}" : errorMessage);
			return success;
		}
	}
}
