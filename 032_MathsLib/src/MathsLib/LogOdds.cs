/*
 * Maps a probability p to ln(p / (1 - p)), so 0.5 gives 0.
 */
using System;
namespace MathsLib
{
    public static class LogOdds
    {
        public static double logOdds(double probability)
        {
                // 1 is caught first because 1 - p would be zero; anything outside [0, 1] throws.
                if (probability == 1) return Double.PositiveInfinity;
            if ((probability >= 0) && (probability < 1))
                return (Math.Log(probability / (1 - probability)));
            throw(new Exception("that is not a vaild probaility"));
        }
    }
}
