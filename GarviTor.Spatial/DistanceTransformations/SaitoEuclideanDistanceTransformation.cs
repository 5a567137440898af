using System;

namespace GarviTor.Spatial.DistanceTransformations
{
	/// <summary>
	/// Squared Euclidean distance transformation of a binary cube of size^3 cells, done one axis at
	/// a time (Saito's decomposition; each pass takes the lower envelope of parabolas). After the
	/// transform each non-zero cell holds the squared distance, in cells, to the nearest zero cell.
	/// </summary>
	public class SaitoEuclideanDistanceTransformation
	{
		private readonly int m_Size;
		private readonly uint[] m_Cells;

		public SaitoEuclideanDistanceTransformation(uint size)
		{
			m_Size = (int)size;
			m_Cells = new uint[checked((long)size * size * size)];
		}

		private long Index(uint x, uint y, uint z) => ((long)z * m_Size + y) * m_Size + x;

		public void MarkCellAsPopulated(uint x, uint y, uint z)
		{
			m_Cells[Index(x, y, z)] = 1;
		}

		/// <summary>
		/// Swaps populated and empty cells, so the populated cells become the zero-distance features.
		/// </summary>
		public void InvertBinaryImage()
		{
			for (long i = 0; i < m_Cells.LongLength; i++)
				m_Cells[i] = m_Cells[i] == 0 ? 1u : 0u;
		}

		public uint GetCellValue(uint x, uint y, uint z) => m_Cells[Index(x, y, z)];

		public void PerformDistanceTransform()
		{
			int n = m_Size;
			// An infinite distance is one no real distance in the cube reaches.
			double infinity = 3.0 * n * n + 1;
			var line = new double[n];
			var result = new double[n];
			var vertices = new int[n];
			var boundaries = new double[n + 1];
			long[] strides = { 1, n, (long)n * n };
			for (int axis = 0; axis < 3; axis++)
			{
				long stride = strides[axis];
				long outerStride = strides[(axis + 1) % 3], innerStride = strides[(axis + 2) % 3];
				for (int a = 0; a < n; a++)
				{
					for (int b = 0; b < n; b++)
					{
						long start = a * outerStride + b * innerStride;
						for (int i = 0; i < n; i++)
						{
							uint value = m_Cells[start + i * stride];
							line[i] = axis == 0 ? (value == 0 ? 0 : infinity) : (value == uint.MaxValue ? infinity : value);
						}
						LowerEnvelope(line, result, vertices, boundaries, n);
						for (int i = 0; i < n; i++)
							m_Cells[start + i * stride] = result[i] >= infinity ? uint.MaxValue : (uint)result[i];
					}
				}
			}
		}

		/// <summary>
		/// result[q] = min over p of f[p] + (q - p)^2, in linear time.
		/// </summary>
		private static void LowerEnvelope(double[] f, double[] result, int[] v, double[] z, int n)
		{
			int k = -1;
			for (int q = 0; q < n; q++)
			{
				if (double.IsInfinity(f[q]))
					continue;
				double s = double.NegativeInfinity;
				while (k >= 0)
				{
					s = ((f[q] + (double)q * q) - (f[v[k]] + (double)v[k] * v[k])) / (2.0 * (q - v[k]));
					if (s <= z[k])
						k--;
					else
						break;
				}
				k++;
				v[k] = q;
				z[k] = k == 0 ? double.NegativeInfinity : s;
				z[k + 1] = double.PositiveInfinity;
			}
			if (k < 0)
			{
				for (int q = 0; q < n; q++)
					result[q] = f[q];
				return;
			}
			int j = 0;
			for (int q = 0; q < n; q++)
			{
				while (z[j + 1] < q)
					j++;
				result[q] = Math.Min(f[q], (double)(q - v[j]) * (q - v[j]) + f[v[j]]);
			}
		}
	}
}
