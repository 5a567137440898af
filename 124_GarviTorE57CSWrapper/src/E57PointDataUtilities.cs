/*
 * Assigns each Cartesian point a row and column cell. It converts the point to an angle from the
 * +Z axis and to an azimuth, scales both by cellsPerRadian and truncates. All indices are then
 * shifted so the smallest row and the smallest column become zero.
 */
using System;

namespace GarviTor.E57.CSWrapper
{
    public static class E57PointDataUtilities
    {        
        public static void GenerateRowColumnIndices(double[] pointsX, double[] pointsY, double[] pointsZ,
            double cellsPerRadian, out int[] rowIndices, out int[] columnIndices)
        {
            // Output length follows pointsX, so pointsY and pointsZ must be at least as long.
            rowIndices = new int[pointsX.Length];

            columnIndices = new int[pointsX.Length];

            var minimumRowIndex = int.MaxValue;

            var minimumColumnIndex = int.MaxValue;

            // The first pass computes raw indices and tracks the minima, and the second subtracts
            // them; e.g. raw rows 12, 15, 13 become 0, 3, 1. Empty input returns empty arrays.
            for (var i = 0; i < rowIndices.Length; ++i)
            {
                var rowIndex = CellIndexFromAngle(ComputeCameraFramePointAltitude(
                    pointsX[i], pointsY[i], pointsZ[i]), cellsPerRadian);

                rowIndices[i] = rowIndex;

                if (rowIndex < minimumRowIndex) minimumRowIndex = rowIndex;

                var columnIndex = CellIndexFromAngle(ComputeCameraFramePointAzimuth(pointsX[i], pointsY[i]),
                    cellsPerRadian);

                columnIndices[i] = columnIndex;

                if (columnIndex < minimumColumnIndex) minimumColumnIndex = columnIndex;
            }

            for (var i = 0; i < rowIndices.Length; ++i)
            {
                rowIndices[i] -= minimumRowIndex;

                columnIndices[i] -= minimumColumnIndex;
            }
        }

        /// <summary>
        /// The cast truncates toward zero: 1.9 cells gives cell 1.
        /// </summary>
        private static int CellIndexFromAngle(double angle, double cellsPerRadian)
        {
            return (int)(angle * cellsPerRadian);
        }

        private static double ComputeCameraFramePointAltitude(double pointX, double pointY, double pointZ)
        {
            // Angle from the +Z axis, from 0 to π; a point on +Z gives 0.
            return Math.Acos(pointZ / Math.Sqrt(pointX * pointX + pointY * pointY + pointZ * pointZ));
        }
        
        private static double ComputeCameraFramePointAzimuth(double pointX, double pointY)
        {
            // Atan2 returns -π to π, so this maps azimuth into 0 to 2π, decreasing as the Atan2
            // angle grows; a point on +X gives π and one on +Y gives π/2.
            return Math.PI - Math.Atan2(pointY, pointX);
        }
    }
}
