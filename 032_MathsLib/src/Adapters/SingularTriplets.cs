/*
 * Returns the i-th singular value with its i-th left singular vector; the type's first use tries
 * native MKL once, guarded by a shared flag.
 */
using MathNet.Numerics;
using MathsLib;
using System;

namespace Adapters
{
    internal static partial class SingularTriplets
    {
        static SingularTriplets()
        {
            if (!LibraryConfig.isInitialised)
            {
                LibraryConfig.isInitialised = true;
                Control.TryUseNativeMKL();
            }
        }

        internal static Tuple<double, VectorNd> SingularTriplet(RealSingularValueDecomposition decomposition, int i)
        {
            // The singular value is read from diagonal entry [i, i], and the vector is column i.
            return new Tuple<double, VectorNd>(new RealMatrix(decomposition.svd.singularValues)[i, i], new RealMatrix(decomposition.svd.leftSingularVectors).GetColumnVector(i));
        }
    }
}
