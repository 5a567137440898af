// Stands in for the filter wrappers of the maker's native point-cloud library (a PCL wrapper DLL),
// which is not here: the filters are computed in C# by the classes deriving from this one.
using System;

namespace GarviTor.Spatial.PCL
{
	/// <summary>
	/// A point-cloud filter: given x, y, z arrays it returns the positions of the points it keeps.
	/// </summary>
	public abstract class PCLFilter : IDisposable
	{
		public delegate void MessageReporter(string message);

		public delegate void ProgressReporter(double percentComplete);

		/// <summary>
		/// Filters every point; retainedIndices receives the indices of the points kept and
		/// retainedCount how many there are.
		/// </summary>
		public bool ApplyFilter(double[] xValues, double[] yValues, double[] zValues,
			MessageReporter messageReporter, ProgressReporter progressReporter,
			ref int[] retainedIndices, ref int retainedCount, ref string errorMessage)
		{
			bool success = Run(xValues, yValues, zValues, null, xValues?.Length ?? 0, messageReporter, progressReporter,
				out retainedIndices, out retainedCount, out errorMessage);
			return success;
		}

		/// <summary>
		/// Checks the inputs and runs the filter over the first indexCount of indicesToFilter (all
		/// points when null); the retained values are positions within that set.
		/// </summary>
		protected bool Run(double[] xValues, double[] yValues, double[] zValues, int[] indicesToFilter, int indexCount,
			MessageReporter messageReporter, ProgressReporter progressReporter,
			out int[] retainedIndices, out int retainedCount, out string errorMessage)
		{
			retainedIndices = null;
			retainedCount = 0;
			if (xValues == null || yValues == null || zValues == null ||
				xValues.Length != yValues.Length || xValues.Length != zValues.Length)
			{
				errorMessage = "The x, y and z arrays must be given and of the same length.";
				return false;
			}
			if (indicesToFilter == null)
				indexCount = Math.Min(indexCount, xValues.Length);
			else if (indexCount < 0 || indexCount > indicesToFilter.Length)
			{
				errorMessage = $"The index count {indexCount} does not fit the {indicesToFilter.Length} indices given.";
				return false;
			}

			var points = new int[indexCount];
			for (int i = 0; i < indexCount; i++)
			{
				points[i] = indicesToFilter == null ? i : indicesToFilter[i];
				if (points[i] < 0 || points[i] >= xValues.Length)
				{
					errorMessage = $"Point index {points[i]} is outside the cloud of {xValues.Length} points.";
					return false;
				}
			}

			messageReporter?.Invoke($"{GetType().Name}: filtering {indexCount:n0} points...");
			try
			{
				if (!Filter(xValues, yValues, zValues, points, progressReporter, out retainedIndices, out errorMessage))
					return false;
			}
			catch (Exception ex)
			{
				errorMessage = $"{GetType().Name} failed: {ex.Message}";
				return false;
			}
			retainedCount = retainedIndices.Length;
			messageReporter?.Invoke($"{GetType().Name}: {retainedCount:n0} of {indexCount:n0} points retained.");
			errorMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// The positions within points (ascending) of the points the filter keeps.
		/// </summary>
		protected abstract bool Filter(double[] xValues, double[] yValues, double[] zValues, int[] points,
			ProgressReporter progressReporter, out int[] retainedPositions, out string errorMessage);

		public virtual void Dispose()
		{
		}
	}

	/// <summary>
	/// A filter run over a subset of the cloud given by point indices.
	/// </summary>
	public abstract class PCLFilterUsingIndices : PCLFilter
	{
		/// <summary>
		/// Filters the first indexCount points of indicesToFilter; retainedIndices receives positions
		/// within indicesToFilter.
		/// </summary>
		public bool ApplyFilter(double[] xValues, double[] yValues, double[] zValues, int[] indicesToFilter, int indexCount,
			MessageReporter messageReporter, ProgressReporter progressReporter,
			ref int[] retainedIndices, ref int retainedCount, out string errorMessage)
		{
			return Run(xValues, yValues, zValues, indicesToFilter, indexCount, messageReporter, progressReporter,
				out retainedIndices, out retainedCount, out errorMessage);
		}
	}
}
