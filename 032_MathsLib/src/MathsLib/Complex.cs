/*
 * Gives a complex number's modulus sqrt(re² + im²), e.g. 5 for 3 + 4i, and its argument Atan2(im,
 * re) in radians.
 */
using System.Numerics;

namespace MathsLib
{
    public static class Complex
    {
        
        public static double modulus(System.Numerics.Complex complex)
        {
            return (System.Math.Sqrt(System.Math.Pow(complex.Real, 2) + System.Math.Pow(complex.Imaginary, 2)));
        }

        public static double arguments(System.Numerics.Complex complex)
        {
            return (System.Math.Atan2(complex.Imaginary, complex.Real));
        }
    }
}
