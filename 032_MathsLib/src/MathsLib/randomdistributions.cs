/*
 * Draws random values by calling curried generator functions with a caller-supplied source object
 * ran, and adds a Gaussian sampler built from two uniform draws.
 */
using System;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    public static class RandomDistributions
    {
        
        public static int RandomInt<a>(FSharpFunc<a, FSharpFunc<int, int>> next, a ran, int max)
        {
            return next.Invoke(ran).Invoke(max);
        }
        public static int RandomIntInRange<a>(FSharpFunc<a, FSharpFunc<int, FSharpFunc<int, int>>> next, a ran, int min, int max)
        {
            return next.Invoke(ran).Invoke(min).Invoke(max);
        }
        public static void FillRandomBytes<a>(FSharpFunc<a, FSharpFunc<byte[], Unit>> next, a ran, byte[] buffer)
        {
            next.Invoke(ran).Invoke(buffer);
        }
        public static double NextGaussian<a>(FSharpFunc<a, double> nextDouble, a ran, double mu, double sigma)
        {
            // The two draws are taken one after another from the same source.
            var value1 = nextDouble.Invoke(ran);
            var value2 = nextDouble.Invoke(ran);
            //use Box-Muller transform to generate normally distributed random numbers.
            var normalrand = Math.Sqrt(-2.0 * Math.Log(value1)) *
                             Math.Sin(2.0 * Math.PI * value2);
            // value1 = 1 makes the log zero, so the result is exactly mu; otherwise sigma scales
            // the draw and mu shifts it.
            return normalrand * sigma + mu;
        }
    }
}
