/*
 * Forwards to RealMatrixOps.linearSolve, passing the vector first and the unwrapped matrix second.
 */
namespace MathsLib
{
    public static class LinearAlgebra
    {
        public static double[] linearSolve(RealMatrix matrix, VectorNd vecN)
        {
            return RealMatrixOps.linearSolve(vecN, matrix.matrix);
        }
    }
}
