/*
 * Fits a 4x4 transformation from source points onto target points paired by list position, then
 * scores it. ComputeAlignmentTransformBetweenPointSets must run before the three properties hold
 * anything. With rotation, it passes the coordinate arrays and identity index pairs to
 * IterativeClosestPoint.PointToPointStep. Without rotation, the matrix is a pure translation by
 * the difference of centroids. Rms then measures the pairs both untouched and after the new
 * matrix, so the two errors can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviTor.Spatial.ICP;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.PointMatching
{
	/// <summary>
	/// The least-squares transformation taking a source point set onto a target set paired with it
	/// by index, and the RMS distance between the pairs before and after it.
	/// </summary>
	public class AlignPointSets
	{
		/// <summary>
		/// Element i of this list is the partner of element i of m_SourcePoints.
		/// </summary>
		private readonly IList<GeoXYZDataPoint> m_TargetPoints;
		private readonly IList<GeoXYZDataPoint> m_SourcePoints;

		public Matrix<double> TransformationMatrix { get; private set; }

		public double UnalignedError { get; private set; }

		public double AlignedError { get; private set; }

		public AlignPointSets(IList<GeoXYZDataPoint> targetPoints, IList<GeoXYZDataPoint> sourcePoints)
		{
			m_TargetPoints = targetPoints;
			m_SourcePoints = sourcePoints;
		}

		/// <summary>
		/// A rigid motion (rotation and translation) when includeRotation, else a translation only.
		/// </summary>
		public bool ComputeAlignmentTransformBetweenPointSets(ref string errorMessage, bool includeRotation)
		{
			// A rotation needs at least three points, while a translation can be found from one.
			int needed = includeRotation ? 3 : 1;
			// On failure, the properties keep the values from any earlier successful call.
			if (m_TargetPoints == null || m_SourcePoints == null || m_TargetPoints.Count != m_SourcePoints.Count || m_TargetPoints.Count < needed)
			{
				errorMessage = $"Alignment needs two point sets of the same size, with at least {needed} points.";
				return false;
			}
			var sx = m_SourcePoints.Select(p => p.X).ToArray();
			var sy = m_SourcePoints.Select(p => p.Y).ToArray();
			var sz = m_SourcePoints.Select(p => p.Z).ToArray();
			// Each source index is paired with the same target index: (0, 0), (1, 1) and so on.
			var pairs = Enumerable.Range(0, sx.Length).Select(i => (i, i)).ToList();
			if (includeRotation)
			{
				TransformationMatrix = IterativeClosestPoint.PointToPointStep(pairs, sx, sy, sz,
					m_TargetPoints.Select(p => p.X).ToArray(), m_TargetPoints.Select(p => p.Y).ToArray(), m_TargetPoints.Select(p => p.Z).ToArray());
			}
			else
			{
				TransformationMatrix = Matrix<double>.Build.DenseIdentity(4);
				// For example, a source centroid X of 2 and a target centroid X of 5 give a shift
				// of 3.
				TransformationMatrix[0, 3] = m_TargetPoints.Average(p => p.X) - sx.Average();
				TransformationMatrix[1, 3] = m_TargetPoints.Average(p => p.Y) - sy.Average();
				TransformationMatrix[2, 3] = m_TargetPoints.Average(p => p.Z) - sz.Average();
			}
			// The identity matrix gives the RMS of the raw pair distances.
			UnalignedError = Rms(Matrix<double>.Build.DenseIdentity(4));
			AlignedError = Rms(TransformationMatrix);
			return true;
		}

		/// <summary>
		/// Only the top three rows of t are used. The count is never zero here, because the checks
		/// above need at least one pair. For example, one pair from (0, 0, 0) to (3, 4, 0) under
		/// the identity gives sqrt(25 / 1) = 5.
		/// </summary>
		private double Rms(Matrix<double> t)
		{
			double sum = 0;
			for (int i = 0; i < m_SourcePoints.Count; i++)
			{
				var s = m_SourcePoints[i];
				var target = m_TargetPoints[i];
				double dx = t[0, 0] * s.X + t[0, 1] * s.Y + t[0, 2] * s.Z + t[0, 3] - target.X;
				double dy = t[1, 0] * s.X + t[1, 1] * s.Y + t[1, 2] * s.Z + t[1, 3] - target.Y;
				double dz = t[2, 0] * s.X + t[2, 1] * s.Y + t[2, 2] * s.Z + t[2, 3] - target.Z;
				sum += dx * dx + dy * dy + dz * dz;
			}
			return Math.Sqrt(sum / m_SourcePoints.Count);
		}
	}
}
