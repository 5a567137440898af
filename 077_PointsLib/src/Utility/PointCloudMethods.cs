/*
 * Copies the coordinates of two point clouds into six X, Y and Z arrays, pairing points by
 * enumeration order. CloudsToArrays passes the larger cloud first to the ordered helper and swaps
 * the output references with it, so each cloud still fills its own arrays. The helper sizes each
 * array set to its cloud's count and walks both clouds together.
 */
using PointsLib.Triangulations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PointsLib.Utility
{
    public static class PointCloudMethods
    {
        public static void CloudsToArrays<T>(IEnumerable<T> cloudA, IEnumerable<T> cloudB, ref double[] xValuesA, ref double[] yValuesA, ref double[] zValuesA, ref double[] xValuesB, ref double[] yValuesB, ref double[] zValuesB) where T : I3DCoordinate
        {
            // Equal counts take the else branch. For example, with A holding 3 points and B
            // holding 5, B is passed first.
            if (cloudA.Count() > cloudB.Count())
            {
                OrderedCloudsToArrays(cloudA, cloudB, ref xValuesA, ref yValuesA, ref zValuesA, ref xValuesB, ref yValuesB, ref zValuesB);
            }
            else
            {
                OrderedCloudsToArrays(cloudB, cloudA, ref xValuesB, ref yValuesB, ref zValuesB, ref xValuesA, ref yValuesA, ref zValuesA);
            }
        }

        private static void OrderedCloudsToArrays<T>(IEnumerable<T> cloudA, IEnumerable<T> cloudB, ref double[] xValuesA, ref double[] yValuesA, ref double[] zValuesA, ref double[] xValuesB, ref double[] yValuesB, ref double[] zValuesB) where T : I3DCoordinate
        {
            // Count() enumerates each source, and the loop below enumerates it again, so both
            // passes must yield the same items.
            int cell_num_A = cloudA.Count();
            int cell_num_B = cloudB.Count();

            xValuesA = new double[cell_num_A];
            yValuesA = new double[cell_num_A];
            zValuesA = new double[cell_num_A];

            xValuesB = new double[cell_num_B];
            yValuesB = new double[cell_num_B];
            zValuesB = new double[cell_num_B];

            int cellIndex = 0;
            var cellB_en = cloudB.GetEnumerator();
            foreach (var cellA in cloudA)
            {
                var pointA = (I3DCoordinate)cellA;
                xValuesA[cellIndex] = pointA.X;
                yValuesA[cellIndex] = pointA.Y;
                zValuesA[cellIndex] = pointA.Z;
                // The second cloud is never the larger one, so MoveNext fails only once cellIndex
                // reaches B's length, which keeps these writes in range. For example, with A at 5
                // and B at 3, indices 0 to 2 fill both sets and indices 3 to 4 fill only A's.
                if (cellB_en.MoveNext())
                {
                    xValuesB[cellIndex] = cellB_en.Current.X;
                    yValuesB[cellIndex] = cellB_en.Current.Y;
                    zValuesB[cellIndex] = cellB_en.Current.Z;
                }
                cellIndex++;
            }
        }
    }
}
