// Stands in for the uniform sampling filter of the maker's native point-cloud library (a PCL
// wrapper DLL), which is not here: computed in C# on a voxel grid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// Divides space into cubes of the voxel size and keeps, in each occupied cube, the point
	/// nearest its centre.
	/// </summary>
	public class UniformSamplingFilterWrapper : PCLFilterUsingIndices
	{
		private readonly double m_VoxelSize;

		public UniformSamplingFilterWrapper(double voxelSize)
		{
			m_VoxelSize = voxelSize;
		}

		protected override bool Filter(double[] xValues, double[] yValues, double[] zValues, int[] points,
			ProgressReporter progressReporter, out int[] retainedPositions, out string errorMessage)
		{
			retainedPositions = null;
			if (!(m_VoxelSize > 0))
			{
				errorMessage = "The voxel size must be above zero.";
				return false;
			}
			var nearest = new Dictionary<(long, long, long), (int position, double distance)>();
			for (int i = 0; i < points.Length; i++)
			{
				int p = points[i];
				double fx = xValues[p] / m_VoxelSize, fy = yValues[p] / m_VoxelSize, fz = zValues[p] / m_VoxelSize;
				var key = ((long)Math.Floor(fx), (long)Math.Floor(fy), (long)Math.Floor(fz));
				double dx = fx - key.Item1 - 0.5, dy = fy - key.Item2 - 0.5, dz = fz - key.Item3 - 0.5;
				double distance = dx * dx + dy * dy + dz * dz;
				if (!nearest.TryGetValue(key, out var best) || distance < best.distance)
					nearest[key] = (i, distance);
			}
			retainedPositions = nearest.Values.Select(v => v.position).OrderBy(i => i).ToArray();
			errorMessage = string.Empty;
			return true;
		}
	}
}
