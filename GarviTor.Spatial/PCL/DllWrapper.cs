// Stands in for the maker's native point-cloud library (a PCL wrapper DLL), which is not here: its
// normal estimation and ICP registration are computed in C#.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GarviTor.Spatial.ICP;
using GarviTor.Spatial.LASZ;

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
		/// <summary>
		/// Computes a normal for every point of the LAS file from its nearestNeighbourCount nearest
		/// neighbours, turned to face the trajectory position (time x y z lines of trajFile) at the
		/// point's GPS time, and writes them to normalsFilesDirectory for the normals-file readers:
		/// the points are split in two at the median of the cloud's longest axis, and each half goes
		/// to its own file as its first point index, then for each of its points, in order, the
		/// normal's x, y and z (doubles) followed by the index of its next point (none after the
		/// last). The whole cloud is searched at once, so blockBufferExtent and octreeBucketSize,
		/// which sized the native library's blocks and octree, are not needed.
		/// </summary>
		public static bool ComputeLAZNormalsAndWriteToFiles(string laszFile, string normalsFilesDirectory, string trajFile,
			double blockBufferExtent, uint nearestNeighbourCount, uint octreeBucketSize, out string errorMessage)
		{
			if (!LASZFileReadWrite.ReadLASZFile(laszFile, out var points, out _, out errorMessage))
				return false;
			if (points.Count < 2)
			{
				errorMessage = "At least two points are needed to write normals files.";
				return false;
			}
			if (!ReadTrajectory(trajFile, out var trajectory, out errorMessage))
				return false;
			var x = points.Select(p => p.X).ToArray();
			var y = points.Select(p => p.Y).ToArray();
			var z = points.Select(p => p.Z).ToArray();
			if (!CalculateNormals(x, y, z, nearestNeighbourCount, out var nx, out var ny, out var nz, out errorMessage))
				return false;

			var times = trajectory.Select(t => t.time).ToArray();
			for (int i = 0; i < points.Count; i++)
			{
				if (double.IsNaN(nx[i]))
				{
					nx[i] = ny[i] = nz[i] = 0;
					continue;
				}
				var (tx, ty, tz) = PositionAt(trajectory, times, points[i].GpsTime);
				if ((tx - x[i]) * nx[i] + (ty - y[i]) * ny[i] + (tz - z[i]) * nz[i] < 0)
				{
					nx[i] = -nx[i]; ny[i] = -ny[i]; nz[i] = -nz[i];
				}
			}

			var range = ThreeDRange.Create(x, y, z);
			var axis = range.XMax - range.XMin >= range.YMax - range.YMin && range.XMax - range.XMin >= range.ZMax - range.ZMin ? x
				: range.YMax - range.YMin >= range.ZMax - range.ZMin ? y : z;
			var order = Enumerable.Range(0, points.Count).OrderBy(i => axis[i]).ToArray();
			var firstHalf = new bool[points.Count];
			for (int i = 0; i < order.Length / 2; i++)
				firstHalf[order[i]] = true;
			try
			{
				Directory.CreateDirectory(normalsFilesDirectory);
				foreach (bool half in new[] { true, false })
				{
					var indices = Enumerable.Range(0, points.Count).Where(i => firstHalf[i] == half).ToArray();
					using var writer = new BinaryWriter(File.Create(Path.Combine(normalsFilesDirectory, half ? "normals-0.bin" : "normals-1.bin")));
					writer.Write(indices[0]);
					for (int j = 0; j < indices.Length; j++)
					{
						writer.Write(nx[indices[j]]);
						writer.Write(ny[indices[j]]);
						writer.Write(nz[indices[j]]);
						if (j + 1 < indices.Length)
							writer.Write(indices[j + 1]);
					}
				}
			}
			catch (Exception ex)
			{
				errorMessage = "Error writing the normals files: " + ex.Message;
				return false;
			}
			errorMessage = string.Empty;
			return true;
		}

		private static bool ReadTrajectory(string trajFile, out List<(double time, double x, double y, double z)> trajectory, out string errorMessage)
		{
			trajectory = new List<(double, double, double, double)>();
			try
			{
				foreach (var line in File.ReadLines(trajFile))
				{
					var words = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
					var values = new double[4];
					if (words.Length < 4 || line.TrimStart().StartsWith("#") ||
						!Enumerable.Range(0, 4).All(i => double.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])))
						continue;
					trajectory.Add((values[0], values[1], values[2], values[3]));
				}
			}
			catch (Exception ex)
			{
				errorMessage = "Error reading the trajectory file: " + ex.Message;
				return false;
			}
			if (trajectory.Count == 0)
			{
				errorMessage = $"No time x y z lines were found in the trajectory file {trajFile}.";
				return false;
			}
			trajectory.Sort((a, b) => a.time.CompareTo(b.time));
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// The trajectory position at a time, linear between samples and held at the ends.
		/// </summary>
		private static (double, double, double) PositionAt(List<(double time, double x, double y, double z)> trajectory, double[] times, double time)
		{
			int i = Array.BinarySearch(times, time);
			if (i >= 0)
				return (trajectory[i].x, trajectory[i].y, trajectory[i].z);
			i = ~i;
			if (i == 0)
				return (trajectory[0].x, trajectory[0].y, trajectory[0].z);
			if (i == times.Length)
				return (trajectory[i - 1].x, trajectory[i - 1].y, trajectory[i - 1].z);
			var (t0, x0, y0, z0) = trajectory[i - 1];
			var (t1, x1, y1, z1) = trajectory[i];
			double f = (time - t0) / (t1 - t0);
			return (x0 + f * (x1 - x0), y0 + f * (y1 - y0), z0 + f * (z1 - z0));
		}
	}
}
