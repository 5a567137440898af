// Stands in for the ICP registration of the maker's native point-cloud library (a PCL wrapper DLL),
// which is not here: rigid point-to-point and point-to-plane ICP computed in C#.
using System;
using System.Collections.Generic;
using GarviTor.Spatial.PCL;
using MathNet.Numerics.LinearAlgebra;

namespace GarviTor.Spatial.ICP
{
	/// <summary>
	/// Rigid ICP: pairs each comparison point with its nearest reference point within the maximum
	/// correspondence distance, then solves for the rotation and translation bringing the pairs
	/// together (point to point, or point to the reference surface's plane), until the change is
	/// below the epsilons or the iterations run out.
	/// </summary>
	internal static class IterativeClosestPoint
	{
		private const int s_NormalNeighbours = 10;

		public static bool Register(double[] refX, double[] refY, double[] refZ, double[] compX, double[] compY, double[] compZ,
			ICPOptions options, out ICPResults results, out string errorMessage)
		{
			results = null;
			if (options == null)
			{
				errorMessage = "No ICP options given.";
				return false;
			}
			if (!options.HasValidOptions(out errorMessage))
			{
				errorMessage = "Invalid ICP options: " + errorMessage;
				return false;
			}
			if (refX == null || compX == null || refX.Length < 3 || compX.Length < 3 ||
				refY.Length != refX.Length || refZ.Length != refX.Length || compY.Length != compX.Length || compZ.Length != compX.Length)
			{
				errorMessage = "ICP needs at least 3 reference and 3 comparison points, with x, y and z arrays of the same length.";
				return false;
			}

			bool pointToPlane = options.TransformationEstimation != EstimationType.ICP &&
				options.TransformationEstimation != EstimationType.Rigid_TranslationAndRotation;
			var tree = new KdTree(refX, refY, refZ);
			double[] nx = null, ny = null, nz = null;
			if (pointToPlane)
				NormalEstimation.Compute(refX, refY, refZ, null, s_NormalNeighbours, 0, out nx, out ny, out nz);

			var constraints = options.Constraints;
			bool constrained = Array.Exists(constraints, c => c >= 0);
			var transform = Matrix<double>.Build.DenseIdentity(4);
			int n = compX.Length;
			var px = new double[n]; var py = new double[n]; var pz = new double[n];
			var nearest = new int[1]; var distance = new double[1];
			double maxSquared = options.MaxCorrespondenceDistance * options.MaxCorrespondenceDistance;
			double previousMse = double.MaxValue;
			var pairs = new List<(int source, int target)>();

			for (int iteration = 0; iteration < options.MaxIterations; iteration++)
			{
				Apply(transform, compX, compY, compZ, px, py, pz);
				pairs.Clear();
				double sum = 0;
				for (int i = 0; i < n; i++)
				{
					if (tree.Nearest(px[i], py[i], pz[i], 1, nearest, distance) == 1 && distance[0] <= maxSquared &&
						(!pointToPlane || !double.IsNaN(nx[nearest[0]])))
					{
						pairs.Add((i, nearest[0]));
						sum += distance[0];
					}
				}
				if (pairs.Count < 3)
				{
					errorMessage = $"Only {pairs.Count} point pairs lie within {options.MaxCorrespondenceDistance} of each other; ICP needs at least 3.";
					return false;
				}

				Matrix<double> step = pointToPlane || constrained
					? LinearisedStep(pairs, px, py, pz, refX, refY, refZ, nx, ny, nz, constraints)
					: PointToPointStep(pairs, px, py, pz, refX, refY, refZ);
				if (step == null)
				{
					errorMessage = "The ICP step could not be solved from the point pairs.";
					return false;
				}
				transform = step * transform;
				if (constrained)
					transform = Limit(transform, constraints);

				double mse = sum / pairs.Count;
				double translation = step[0, 3] * step[0, 3] + step[1, 3] * step[1, 3] + step[2, 3] * step[2, 3];
				double cosine = Math.Clamp((step[0, 0] + step[1, 1] + step[2, 2] - 1) / 2, -1, 1);
				if ((translation < options.TranslationEpsilon && 1 - cosine < options.RotationEpsilon) ||
					Math.Abs(previousMse - mse) < options.FitnessEpsilon)
					break;
				previousMse = mse;
			}

			Apply(transform, compX, compY, compZ, px, py, pz);
			double all = 0, within = 0;
			int withinCount = 0;
			for (int i = 0; i < n; i++)
			{
				tree.Nearest(px[i], py[i], pz[i], 1, nearest, distance);
				all += distance[0];
				if (distance[0] <= maxSquared)
				{
					within += distance[0];
					withinCount++;
				}
			}
			results = new ICPResults
			{
				Transformation = transform,
				FitnessScore = all / n,
				FitnessScoreToCorrespondences = withinCount == 0 ? double.MaxValue : within / withinCount
			};
			errorMessage = string.Empty;
			return true;
		}

		private static void Apply(Matrix<double> t, double[] x, double[] y, double[] z, double[] ox, double[] oy, double[] oz)
		{
			for (int i = 0; i < x.Length; i++)
			{
				ox[i] = t[0, 0] * x[i] + t[0, 1] * y[i] + t[0, 2] * z[i] + t[0, 3];
				oy[i] = t[1, 0] * x[i] + t[1, 1] * y[i] + t[1, 2] * z[i] + t[1, 3];
				oz[i] = t[2, 0] * x[i] + t[2, 1] * y[i] + t[2, 2] * z[i] + t[2, 3];
			}
		}

		/// <summary>
		/// The best rigid motion of the source points onto their pairs (Kabsch, by SVD).
		/// </summary>
		internal static Matrix<double> PointToPointStep(List<(int source, int target)> pairs, double[] px, double[] py, double[] pz,
			double[] qx, double[] qy, double[] qz)
		{
			double sx = 0, sy = 0, sz = 0, tx = 0, ty = 0, tz = 0;
			foreach (var (s, t) in pairs)
			{
				sx += px[s]; sy += py[s]; sz += pz[s];
				tx += qx[t]; ty += qy[t]; tz += qz[t];
			}
			int count = pairs.Count;
			sx /= count; sy /= count; sz /= count; tx /= count; ty /= count; tz /= count;
			var h = Matrix<double>.Build.Dense(3, 3);
			foreach (var (s, t) in pairs)
			{
				double[] a = { px[s] - sx, py[s] - sy, pz[s] - sz };
				double[] b = { qx[t] - tx, qy[t] - ty, qz[t] - tz };
				for (int r = 0; r < 3; r++)
					for (int c = 0; c < 3; c++)
						h[r, c] += a[r] * b[c];
			}
			var svd = h.Svd(true);
			var v = svd.VT.Transpose();
			var rotation = v * svd.U.Transpose();
			if (rotation.Determinant() < 0)
			{
				v.SetColumn(2, v.Column(2) * -1);
				rotation = v * svd.U.Transpose();
			}
			var step = Matrix<double>.Build.DenseIdentity(4);
			step.SetSubMatrix(0, 0, rotation);
			step[0, 3] = tx - (rotation[0, 0] * sx + rotation[0, 1] * sy + rotation[0, 2] * sz);
			step[1, 3] = ty - (rotation[1, 0] * sx + rotation[1, 1] * sy + rotation[1, 2] * sz);
			step[2, 3] = tz - (rotation[2, 0] * sx + rotation[2, 1] * sy + rotation[2, 2] * sz);
			return step;
		}

		/// <summary>
		/// One Gauss-Newton step on the small-angle motion (tx, ty, tz, rx, ry, rz), point to plane
		/// when normals are given, else point to point; axes constrained to 0 are left out.
		/// </summary>
		private static Matrix<double> LinearisedStep(List<(int source, int target)> pairs, double[] px, double[] py, double[] pz,
			double[] qx, double[] qy, double[] qz, double[] nx, double[] ny, double[] nz, float[] constraints)
		{
			var ata = Matrix<double>.Build.Dense(6, 6);
			var atb = Vector<double>.Build.Dense(6);
			var row = new double[6];
			void Add(double residual)
			{
				for (int r = 0; r < 6; r++)
				{
					atb[r] -= row[r] * residual;
					for (int c = 0; c < 6; c++)
						ata[r, c] += row[r] * row[c];
				}
			}
			foreach (var (s, t) in pairs)
			{
				double x = px[s], y = py[s], z = pz[s];
				double dx = x - qx[t], dy = y - qy[t], dz = z - qz[t];
				if (nx != null)
				{
					double a = nx[t], b = ny[t], c = nz[t];
					row[0] = a; row[1] = b; row[2] = c;
					row[3] = y * c - z * b; row[4] = z * a - x * c; row[5] = x * b - y * a;
					Add(a * dx + b * dy + c * dz);
				}
				else
				{
					// Rows of d/d(t, w) of (p + w x p + t) for x, y and z in turn.
					row[0] = 1; row[1] = 0; row[2] = 0; row[3] = 0; row[4] = z; row[5] = -y; Add(dx);
					row[0] = 0; row[1] = 1; row[2] = 0; row[3] = -z; row[4] = 0; row[5] = x; Add(dy);
					row[0] = 0; row[1] = 0; row[2] = 1; row[3] = y; row[4] = -x; row[5] = 0; Add(dz);
				}
			}

			var free = new List<int>();
			for (int i = 0; i < 6; i++)
				if (constraints[i] != 0)
					free.Add(i);
			var parameters = new double[6];
			if (free.Count > 0)
			{
				var a = Matrix<double>.Build.Dense(free.Count, free.Count, (r, c) => ata[free[r], free[c]]);
				var b = Vector<double>.Build.Dense(free.Count, r => atb[free[r]]);
				// A little damping keeps directions the pairs do not fix (a flat surface's in-plane
				// slide) at zero instead of making the system singular.
				double damping = 1e-9 * Math.Max(a.Trace(), 1e-12);
				for (int i = 0; i < free.Count; i++)
					a[i, i] += damping;
				var solution = a.Solve(b);
				for (int i = 0; i < free.Count; i++)
					parameters[free[i]] = solution[i];
			}
			if (Array.Exists(parameters, double.IsNaN))
				return null;
			return Motion(parameters[0], parameters[1], parameters[2], parameters[3], parameters[4], parameters[5]);
		}

		/// <summary>
		/// Translation then rotation Rz * Ry * Rx as a 4 x 4 matrix.
		/// </summary>
		private static Matrix<double> Motion(double tx, double ty, double tz, double rx, double ry, double rz)
		{
			double cx = Math.Cos(rx), sx = Math.Sin(rx), cy = Math.Cos(ry), sy = Math.Sin(ry), cz = Math.Cos(rz), sz = Math.Sin(rz);
			return Matrix<double>.Build.DenseOfArray(new[,]
			{
				{ cz * cy, cz * sy * sx - sz * cx, cz * sy * cx + sz * sx, tx },
				{ sz * cy, sz * sy * sx + cz * cx, sz * sy * cx - cz * sx, ty },
				{ -sy, cy * sx, cy * cx, tz },
				{ 0, 0, 0, 1 }
			});
		}

		/// <summary>
		/// The transformation with each constrained translation and rotation (Rz * Ry * Rx angles)
		/// held within its limit.
		/// </summary>
		private static Matrix<double> Limit(Matrix<double> t, float[] constraints)
		{
			double ry = Math.Asin(Math.Clamp(-t[2, 0], -1, 1));
			double rx = Math.Atan2(t[2, 1], t[2, 2]);
			double rz = Math.Atan2(t[1, 0], t[0, 0]);
			var values = new[] { t[0, 3], t[1, 3], t[2, 3], rx, ry, rz };
			for (int i = 0; i < 6; i++)
			{
				if (constraints[i] < 0)
					continue;
				double limit = i < 3 ? constraints[i] : constraints[i] * Math.PI / 180;
				values[i] = Math.Clamp(values[i], -limit, limit);
			}
			return Motion(values[0], values[1], values[2], values[3], values[4], values[5]);
		}
	}
}
