using MathNet.Numerics.IntegralTransforms;

namespace MathsLib {

    // The complex-to-complex transforms that the real-valued ones in FastFourierTransform.cs call.
    public static partial class FastFourierTransform {

        /// <summary>
        /// Forward FFT of a complex array; the input is left unchanged.
        /// </summary>
        public static System.Numerics.Complex[] complexToComplexFFT(System.Numerics.Complex[] array) {
            if (array == null)
                return null;
            var result = (System.Numerics.Complex[])array.Clone();
            Fourier.Forward(result, FourierOptions.Matlab);
            return result;
        }

        /// <summary>
        /// Inverse FFT of a complex array (scaled by 1/n, so it undoes complexToComplexFFT).
        /// </summary>
        public static System.Numerics.Complex[] complexToComplexIFFT(System.Numerics.Complex[] array) {
            if (array == null)
                return null;
            var result = (System.Numerics.Complex[])array.Clone();
            Fourier.Inverse(result, FourierOptions.Matlab);
            return result;
        }
    }
}
