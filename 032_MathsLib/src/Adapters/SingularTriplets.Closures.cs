using System;
using MathsLib;
using Microsoft.FSharp.Core;

namespace Adapters
{
    // The closures that RealMatrix (RealMatrix.Operations.cs) builds its matrices with.
    internal static partial class SingularTriplets
    {
        internal sealed class Vector3ToArray : FSharpFunc<Vector3d, double[]>
        {
            internal static readonly Vector3ToArray Instance = new Vector3ToArray();

            public override double[] Invoke(Vector3d vec)
            {
                return new double[] { vec.X, vec.Y, vec.Z };
            }
        }

        internal sealed class VectorToArray : FSharpFunc<VectorNd, double[]>
        {
            internal static readonly VectorToArray Instance = new VectorToArray();

            public override double[] Invoke(VectorNd vec)
            {
                return vec.components;
            }
        }

        /// <summary>
        /// Element (i, j) of the outer product vec1 vec2ᵀ.
        /// </summary>
        internal sealed class ComponentProduct : OptimizedClosures.FSharpFunc<int, int, double>
        {
            internal VectorNd vec1;
            internal VectorNd vec2;

            internal ComponentProduct(VectorNd vec1, VectorNd vec2)
            {
                this.vec1 = vec1;
                this.vec2 = vec2;
            }

            public override double Invoke(int i, int j)
            {
                return vec1.components[i] * vec2.components[j];
            }
        }

        /// <summary>
        /// Row i of the pseudo-inverse W⁺ of the singular-value matrix W: column i of W with each
        /// singular value inverted; values that are zero within rounding stay zero.
        /// </summary>
        internal sealed class SingularColumnProvider : FSharpFunc<int, double[]>
        {
            internal RealMatrix singularValues;

            internal SingularColumnProvider(RealMatrix singularValues)
            {
                this.singularValues = singularValues;
            }

            public override double[] Invoke(int i)
            {
                double largest = 0.0;
                foreach (double value in singularValues.DiagonalElements)
                    largest = Math.Max(largest, Math.Abs(value));
                double tolerance = Math.Max(singularValues.Rows, singularValues.Columns) * largest * 2.220446049250313E-16;
                var row = new double[singularValues.Rows];
                for (int j = 0; j < row.Length; j++)
                {
                    double value = singularValues[j, i];
                    row[j] = Math.Abs(value) > tolerance ? 1.0 / value : 0.0;
                }
                return row;
            }
        }
    }
}
