using System.Collections.Generic;
using MathsLib;

namespace PointsLib.Maths
{
    // The column choice of fit3d (PlaneFitting.cs).
    public static partial class PlaneFitting
    {
        /// <summary>
        /// The column of vectors that belongs to the smallest of values (the direction of least spread).
        /// </summary>
        internal static VectorNd minColVec(IReadOnlyList<double> values, RealMatrix vectors)
        {
            int smallest = 0;
            for (int i = 1; i < values.Count; i++)
            {
                if (values[i] < values[smallest])
                    smallest = i;
            }
            return vectors.GetColumnVector(smallest);
        }
    }
}
