using System;
using System.Linq;
using MathNet.Numerics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using MathNet.Numerics.IntegralTransforms;

namespace MathsLib {
    // Methods for FFT space, operating on complex algebra
    [RequireQualifiedAccess]
    public static partial class FastFourierTransform {

        /// <summary>
        /// Forward FFT of a real array of doubles
        /// </summary>
        /// <param name="array">Input array of doubles</param>
        /// <returns>Fast Fourier transform of input</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static System.Numerics.Complex[] realToComplexFFT(Double[] array) {
            // Null is rejected before any allocation, so callers get an argument error rather than
            // a failure inside the transform.
            if(array == null)
                throw new ArgumentNullException("array");

            // The complex copy has the same length as the input; an empty input gives an empty
            // array and is passed on unchanged in size.
            System.Numerics.Complex[] complex = new System.Numerics.Complex[array.Length];

            // Each sample becomes a complex value with zero imaginary part, so the transform sees
            // a purely real signal.
            for(int i = 0; i < complex.Length; ++i)
                complex[i] = new System.Numerics.Complex(array[i], 0);

            return complexToComplexFFT(complex);
        }

        /// <summary>
        /// Inverse FFT of a complex array of complex values
        /// </summary>
        /// <param name="array">Input array of complex values</param>
        /// <returns>Inverse FFT of the input</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static Double[] complexToRealIFFT(System.Numerics.Complex[] array) {
            // The inverse transform is taken first; the null check below runs on its result, not
            // on the argument itself.
            System.Numerics.Complex[] dres = complexToComplexIFFT(array);

            if(dres == null)
                throw new ArgumentNullException("array");

            // Only the real part of each value is kept and any imaginary remainder is dropped.
            // This is exact only when the spectrum came from a real signal.
            Double[] result = new Double[dres.Length];

            for(int i = 0; i < result.Length; ++i)
                result[i] = dres[i].Real;

            return result;
        }

        /// <summary>
        /// Forward FFT in a 2d complex array
        /// </summary>
        /// <param name="array">2d complex array input</param>
        /// <returns>2d FFT of the input array</returns>
        public static System.Numerics.Complex[,] complexToComplexFFT2(System.Numerics.Complex[,] array) {
            return transformColumnsThenRows(array, line => Fourier.Forward(line));
        }

        /// <summary>
        /// Applies a 1d transform to every column of a copy of the array, then to every row of it.
        /// </summary>
        private static System.Numerics.Complex[,] transformColumnsThenRows(System.Numerics.Complex[,] array, Action<System.Numerics.Complex[]> transform) {
            System.Numerics.Complex[,] copy = Array2DModule.Copy(array);

            // First, every column
            foreach(var col in Enumerable.Range(0, array.GetLength(1))) {
                System.Numerics.Complex[] column = Enumerable.Range(0, array.GetLength(0)).Select((i) => copy[i, col]).ToArray();
                transform(column);
                for(int i = 0; i < column.Length; ++i)
                    copy[i, col] = column[i];
            }

            // Then every row
            foreach(var row in Enumerable.Range(0, array.GetLength(0))) {
                System.Numerics.Complex[] line = Enumerable.Range(0, array.GetLength(1)).Select((i) => copy[row, i]).ToArray();
                transform(line);
                for(int i = 0; i < line.Length; ++i)
                    copy[row, i] = line[i];
            }

            return copy;
        }

        /// <summary>
        /// Forward FFT in a 2d complex array
        /// </summary>
        /// <param name="array">2d complex array input</param>
        /// <returns>2d FFT of the input array</returns>
        public static System.Numerics.Complex[,] realToComplexFFT2(Double[,] array) {
            // Each real cell is lifted to a complex value with zero imaginary part, keeping the
            // grid's shape, before the complex 2D path is used.
            return complexToComplexFFT2(
                Array2DModule.Map<double, System.Numerics.Complex>(RealToComplexConverter.Instance, array)
            );
        }

        /// <summary>
        /// Inverse FFT in a 2d complex array
        /// </summary>
        /// <param name="array">2d complex array input</param>
        /// <returns>2d inverse FFT of the input array</returns>
        public static System.Numerics.Complex[,] complexToComplexIFFT2(System.Numerics.Complex[,] array) {
            return transformColumnsThenRows(array, line => Fourier.Inverse(line));
        }

        /// <summary>
        /// Real part of every value in a 2d complex space
        /// </summary>
        /// <param name="array">2d complex array input</param>
        /// <returns>2d array of the real parts of the input array</returns>
        public static Double[,] complexToRealIFFT2(System.Numerics.Complex[,] array) {
            // The imaginary parts are discarded, and the output has the same dimensions as the
            // input.
            return Array2DModule.Map<System.Numerics.Complex, double>(
                RealPartExtractor.Instance, array
            );
        }

        /// <summary>
        /// Maps a real to the complex value v + 0i.
        /// </summary>
        internal sealed class RealToComplexConverter : FSharpFunc<double, System.Numerics.Complex> {
            internal RealToComplexConverter() {
            }

            public override System.Numerics.Complex Invoke(double v) {
                return new System.Numerics.Complex(v, 0);
            }

            internal static readonly RealToComplexConverter Instance = new RealToComplexConverter();
        }

        /// <summary>
        /// Projects a complex value to its real part.
        /// </summary>
        internal sealed class RealPartExtractor : FSharpFunc<System.Numerics.Complex, double> {
            internal RealPartExtractor() {
            }

            public override double Invoke(System.Numerics.Complex v) {
                return v.Real;
            }

            internal static readonly RealPartExtractor Instance = new RealPartExtractor();
        }
    }
}
