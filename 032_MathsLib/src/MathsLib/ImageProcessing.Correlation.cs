namespace MathsLib {

    // The real-space correlation sample that RealSpaceCorrelation (ImageProcessing.cs) reads per output cell.
    public static partial class ImageProcessing {

        /// <summary>
        /// The correlation value at output cell (r, c): the sum of kernal[i, j] times the padded
        /// image under it, with the kernel's corner placed at (r, c) of the padded image.
        /// </summary>
        internal static double ox(double[,] kernal, double[,] paddedImage, int r, int c) {
            double sum = 0.0;
            for (int i = 0; i < kernal.GetLength(0); i++)
                for (int j = 0; j < kernal.GetLength(1); j++)
                    sum += kernal[i, j] * paddedImage[r + i, c + j];
            return sum;
        }
    }
}
