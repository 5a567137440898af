using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace MathsLib {
    // Contains methods for correlation in either real space or in fourier space
    public static partial class ImageProcessing {

        /// <summary>
        /// Compute the normalised correlation of a 2d image with a kernal in Fourier space
        /// </summary>
        /// <param name="image">2d image input to be correlated</param>
        /// <param name="kernal">2d kernal to correlate the image with</param>
        public static double[,] NormalisedCorrelation2D(double[,] image, double[,] kernal) {
            // Dimension 1 is taken as width and dimension 0 as height, so indices are read as
            // [row, column].
            int imageWidth = image.GetLength(1);
            int imageHeight = image.GetLength(0);

            int kernalWidth = kernal.GetLength(1);
            int kernalHeight = kernal.GetLength(0);

            // 0 pad both the input image and kernal with the convolution theorem in mind
            double[,] paddedImage = Array2DModule.ZeroCreate<double>(imageHeight + kernalHeight - 1, imageWidth + kernalWidth - 1);

            // Each pixel is multiplied by (-1)^(r+c), which moves the zero frequency to the centre
            // of the spectrum. For example, (0,0) gets +1, (0,1) gets -1 and (1,1) gets +1.
            Array2DModule.IterateIndexed<double>(new PaddingFiller(paddedImage), image);

            int paddedWidth = paddedImage.GetLength(1);
            int paddedHeight = paddedImage.GetLength(0);

            double[,] paddedKernal = Array2DModule.ZeroCreate<double>(paddedHeight, paddedWidth);

            // The kernel gets the same sign pattern and the same padded size, so both spectra line
            // up cell by cell.
            Array2DModule.IterateIndexed<double>(new KernelPaddingFiller(paddedKernal), kernal);

            // Go to Fourier space and copmute the normalised convolution, in which case we normalize
            // 1/FMN * FFT(image) * FFT(kernal) [everything is of course complex]
            System.Numerics.Complex[,] imageKSpace = FastFourierTransform.realToComplexFFT2(paddedImage);
            System.Numerics.Complex[,] kernalKSpace = FastFourierTransform.realToComplexFFT2(paddedKernal);

            // Here we multiply the image spectrum by the conjugate of the kernal spectrum for the correlation
            System.Numerics.Complex[,] complexResult = Array2DModule.InitializeBased<System.Numerics.Complex>(0, 0, paddedHeight, paddedWidth, new KSpaceMultiplier(imageKSpace, kernalKSpace));

            // Next, we go back into real space and invert the FFT in both directions, getting the real result after performing the conjugate operation
            System.Numerics.Complex[,] cInvComplexResult = FastFourierTransform.complexToComplexIFFT2(complexResult);
            // Only the top-left image-sized block is kept. Taking the modulus makes every output
            // value non-negative, so sign information is lost.
            double[,] result = Array2DModule.InitializeBased<double>(0, 0, imageHeight, imageWidth, new ModulusExtractor(cInvComplexResult));
            return result;
        }

        /// <summary>
        /// Computes the real space correlation of a 2D image with a kernal
        /// </summary>
        public static double[,] RealSpaceCorrelation(double[,] image, double[,] kernal) {
            // This method reads dimension 0 as width, the opposite of NormalisedCorrelation2D, so
            // the two do not share an index convention.
            int imageWidth = image.GetLength(0);
            int imageHeight = image.GetLength(1);

            int kernalWidth = kernal.GetLength(0);
            int kernalHeight = kernal.GetLength(1);

            // Kernel size minus one of zeros is added on each side. For example, an image of 5
            // with a kernel of 3 pads to 5 + 2*3 - 2 = 9.
            double[,] paddedImage = Array2DModule.ZeroCreate<double>(imageWidth + 2 * kernalWidth - 2, imageHeight + 2 * kernalHeight - 2);

            // The image is offset by kernel size minus one, leaving a zero border so every kernel
            // placement stays in bounds.
            Array2DModule.IterateIndexed<double>(new ImagePlacer(kernalWidth, kernalHeight, paddedImage), image);

            // The output has the full correlation size, image plus kernel minus one; for example,
            // 5 and 3 give 7.
            return Array2DModule.InitializeBased<double>(0, 0, imageWidth + kernalWidth - 1, imageHeight + kernalHeight - 1, new KernelCorrelationSampler(kernal, paddedImage));
        }

        internal sealed class PaddingFiller : OptimizedClosures.FSharpFunc<int, int, double, Unit> {
            public double[,] paddedImage;

            internal PaddingFiller(double[,] paddedImage) {
                this.paddedImage = paddedImage;
            }

            public override Unit Invoke(int r, int c, double intensity) {
                paddedImage[r, c] = intensity * Math.Pow(-1.0, (double)r + (double)c);
                // Null is the runtime value of F# unit.
                return null;
            }
        }

        internal sealed class KernelPaddingFiller : OptimizedClosures.FSharpFunc<int, int, double, Unit> {
            public double[,] paddedKernal;

            internal KernelPaddingFiller(double[,] paddedKernal) {
                this.paddedKernal = paddedKernal;
            }

            public override Unit Invoke(int r, int c, double intensity) {
                paddedKernal[r, c] = intensity * Math.Pow(-1.0, (double)r + (double)c);
                return null;
            }
        }

        internal sealed class KSpaceMultiplier : OptimizedClosures.FSharpFunc<int, int, System.Numerics.Complex> {
            public System.Numerics.Complex[,] imageKSpace;
            public System.Numerics.Complex[,] kernalKSpace;

            internal KSpaceMultiplier(System.Numerics.Complex[,] imageKSpace, System.Numerics.Complex[,] kernalKSpace) {
                this.imageKSpace = imageKSpace;
                this.kernalKSpace = kernalKSpace;
            }

            public override System.Numerics.Complex Invoke(int r, int c) {
                // Using the kernel's conjugate gives correlation rather than convolution. The
                // sign modulation applied before the forward transforms only flips the sign of
                // the result, which the modulus removes.
                return imageKSpace[r, c] * System.Numerics.Complex.Conjugate(kernalKSpace[r, c]);
            }
        }

        internal sealed class ModulusExtractor : OptimizedClosures.FSharpFunc<int, int, double> {
            public System.Numerics.Complex[,] complexResult;

            internal ModulusExtractor(System.Numerics.Complex[,] complexResult) {
                this.complexResult = complexResult;
            }

            public override double Invoke(int r, int c) {
                return Complex.modulus(complexResult[r, c]);
            }
        }

        internal sealed class ImagePlacer : OptimizedClosures.FSharpFunc<int, int, double, Unit> {
            public int kernalRows;
            public int kernalCols;
            public double[,] paddedImage;

            internal ImagePlacer(int kernalRows, int kernalCols, double[,] paddedImage) {
                this.kernalRows = kernalRows;
                this.kernalCols = kernalCols;
                this.paddedImage = paddedImage;
            }

            public override Unit Invoke(int r, int c, double intensity) {
                paddedImage[r + kernalRows - 1, c + kernalCols - 1] = intensity;
                return null;
            }
        }

        internal sealed class OffsetMultiplier : OptimizedClosures.FSharpFunc<int, int, double, double> {
            public double[,] paddedImage;
            public int xpos;
            public int ypos;

            internal OffsetMultiplier(double[,] paddedImage, int xpos, int ypos) {
                this.paddedImage = paddedImage;
                this.xpos = xpos;
                this.ypos = ypos;
            }

            /// <summary>
            /// Multiplies the kernel value at (r, c) by the padded image at the same cell shifted
            /// by (xpos, ypos).
            /// </summary>
            public override double Invoke(int r, int c, double intensity) {
                return paddedImage[r + xpos, c + ypos] * intensity;
            }
        }

        internal sealed class KernelCorrelationSampler : OptimizedClosures.FSharpFunc<int, int, double> {
            public double[,] kernal;
            public double[,] paddedImage;

            internal KernelCorrelationSampler(double[,] kernal, double[,] paddedImage) {
                this.kernal = kernal;
                this.paddedImage = paddedImage;
            }

            public override double Invoke(int r, int c) {
                return ox(kernal, paddedImage, r, c);
            }
        }
    }
}
