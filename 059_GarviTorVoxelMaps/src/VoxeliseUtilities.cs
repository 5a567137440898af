using System;

namespace GarviTor.VoxelMaps
{
    /// <summary>
    /// Utility class of static methods used across various voxelisers in the namespace.
    /// </summary>
    public static class VoxeliseUtilities
    {
        /// <summary>
        /// Function to determine the number of bins in a 1D range and the first edge in the given dimension.
        /// </summary>
        /// <param name="dataMinimum">Minimum of the given 1D extent.</param>
        /// <param name="dataMaximum">Maximum of the given 1D extent.</param>
        /// <param name="cubeSize">Grid size being used in the voxelisation.</param>
        /// <param name="firstBinEdge">Calculated first edge.</param>
        /// <param name="numberOfBins">Calculated number of bins required.</param>
        public static void Calculate1DGridEdges(double dataMinimum, double dataMaximum, double cubeSize,
                                                out double firstBinEdge, out uint numberOfBins)
        {
            firstBinEdge = 0;
            numberOfBins = 0;

            // Correct the minimum and maximum if they are the wrong way round.
            if (dataMinimum > dataMaximum)
            {
                double temp = dataMinimum;
                dataMinimum = dataMaximum;
                dataMaximum = temp;
            }

            // Calculate first and last position for grid.
            double firstPosition = Math.Floor(dataMinimum);
            double lastPosition = Math.Ceiling(dataMaximum);
            // For cubes of size 1 or more the range snaps to whole units; smaller cubes snap to
            // multiples of the cube size.
            if (cubeSize < 1.0)
            {
                firstPosition = Math.Floor(dataMinimum / cubeSize) * cubeSize;
                lastPosition = Math.Ceiling(dataMaximum / cubeSize) * cubeSize;
            }

            // Calculate the number of bins needed to cover the extent range given.
            numberOfBins = (uint)Math.Ceiling((lastPosition - firstPosition) / cubeSize);
            // A zero-width range on whole numbers gives 0, so one bin is forced.
            if (numberOfBins == 0)
                numberOfBins++; // Added for safety.

            // Set the first bin edge now.
            firstBinEdge = firstPosition;

            // Now recalculate the number of bins needed.
            if (firstBinEdge + cubeSize*numberOfBins <= dataMaximum)
                numberOfBins++;

            // Calculate number of bins*cubesize = total to process... if total to process - (dataExtentsMax - dataExtentsMin) > 0.5*cubesize then we can move the
            // extent minimum to the left by half this amount.
            double totalSize = numberOfBins*cubeSize;
            double dataSize = lastPosition - firstPosition;
            double dataBuffer = totalSize - dataSize;
            // Surplus over half a cube is split evenly, moving the first edge left by half of it
            // to centre the grid on the data.
            if (dataBuffer > cubeSize/2.0)
                firstBinEdge -= 0.5*dataBuffer;
        }

        /// <summary>
        /// Calculate the bin index given the value, the first bin edge, and the reciprocal of cube size.
        /// </summary>
        /// <param name="value">Value to calculate index for.</param>
        /// <param name="firstEdge">First bin edge.</param>
        /// <param name="inverseCubeSize">Reciprocal of cube size.</param>
        /// <returns>Bin index.</returns>
        public static double BinIndex(double value, double firstEdge, double inverseCubeSize)
        {
            // Floor keeps values below the first edge negative instead of rounding them toward
            // zero.
            return Math.Floor((value - firstEdge)*inverseCubeSize);
        }
    }
}
