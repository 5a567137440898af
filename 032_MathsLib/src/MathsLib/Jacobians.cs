using System;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace MathsLib
{
    /// <summary>
    /// Tools for higher order math, including the numerical estimation 
    /// of a Jacobian matrix.
    /// </summary>
    public static class Jacobians
    {
        /// <summary>
        /// Numerically estimate the Jacobian matrix from one sample of the dimension 
        /// of the Jacobian matrix and an epsilon which represents the width 
        /// of a stencil making up a one sided derivative around an unit vector.
        /// </summary>
        static public double estimated(int dimension, double epsilon, FSharpFunc<VectorNd, double> func, int j, VectorNd point)
        {
            VectorNd inputVector;
            // A negative dimension cannot size the direction array.
            if (dimension < 0)
            {
                object[] formatArgs = new object[] { ErrorStrings.InputMustBeNonNegativeString, "count", dimension };
                string message = string.Format("{0}\n{1} = {2}", formatArgs);
                throw new ArgumentException(message, "count");
            }
            else
            {
                var inputArray = new double[dimension];

                for (int i = 0; i < inputArray.Length; i++)
                {
                    // The step vector is epsilon along axis j only. If j is outside [0,
                    // dimension), it is all zeros and the result is 0.
                    inputArray[i] = (j == i) ? epsilon : 0.0;
                }

                inputVector = new VectorNd(inputArray);

                var funcAtPoint = func.Invoke(point);

                // This is a forward difference, (f(p + e*u_j) - f(p)) / e. An epsilon of zero
                // divides by zero, giving NaN or infinity.
                return (func.Invoke(point + inputVector) - funcAtPoint) / epsilon;
            }
        }
    }
}
