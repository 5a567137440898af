/*
 * Accumulates running statistics over a stream of signed fit errors: the largest, the smallest and
 * the largest absolute value with the position where each first occurred, plus the sum and sum of
 * squares. A sample standard deviation and the max-minus-min spread are derived from these. Reset
 * seeds the extremes with ±1e15 so the first added error replaces them. AddErrors feeds each array
 * element through AddError in order, and Load overwrites the sums and two extremes with
 * precomputed values.
 */
using System;

namespace GarroDex.Presentation.EightAxis
{
    /// <summary>
    /// Structure to hold error statistics for curve fitting calculations
    /// </summary>
    public class ErrorStats
    {
        public double MinError { get; set; }
        public double MaxError { get; set; }
        public double MaxAbsError { get; set; }
        public double SumOfErrors { get; set; }
        public double SumOfSquaresOfErrors { get; set; }
        public int IndexOfMaxAbsError { get; set; }
        public int IndexOfMaxError { get; set; }
        public int IndexOfMinError { get; set; }

        /// <summary>
        /// Count is also the zero-based position stored for a new extreme, because it is
        /// incremented only after the comparisons in AddError.
        /// </summary>
        public int Count { get; private set; }

        public void AddErrors(double[] errors)
        {
            foreach (var d in errors)
            {
                AddError(d);
            }
        }

        public void AddError(double error)
        {
            // Strict comparisons mean a repeated extreme value keeps the index of its first
            // occurrence.
            if (error > MaxError)
            {
                MaxError = error;
                IndexOfMaxError = this.Count;
            }
            
            if (error < MinError)
            {
                MinError = error;
                IndexOfMinError = this.Count;
            }

            if (Math.Abs(error) > MaxAbsError)
            {
                MaxAbsError = Math.Abs(error);
                IndexOfMaxAbsError = Count;
            }

            SumOfErrors += error;
            SumOfSquaresOfErrors += (error) * (error);
            Count++;
        }

        public double GetSigma()
        {
            // With one error or none the spread is undefined, so 0.0 is returned instead of
            // dividing by Count - 1.
            if (Count > 1)
            {
                // Sample standard deviation from the running sums: for errors 1, 2, 3 the sum is 6
                // and the sum of squares 14, so (14 - 36/3) / 2 = 1 and the result is 1. Math.Abs
                // keeps a tiny negative value from rounding out of Math.Sqrt.
                return Math.Sqrt(Math.Abs((SumOfSquaresOfErrors - SumOfErrors * SumOfErrors / (Count)) / (Count - 1)));
            }
            return 0.0;
        }

        public double GetForm()
        {
            // Peak-to-valley spread: errors of -0.2 and 0.3 give a form of 0.5.
            return MaxError - MinError;
        }

        public void Reset()
        {
            MaxError = -1e15;
            MinError = 1e15;
            MaxAbsError = -1e15;
            SumOfSquaresOfErrors = 0.0;
            SumOfErrors = 0.0;
            IndexOfMaxError = 0;
            Count = 0;
        }

        public void Load(double max, double min, double sse, double sum, int count)
        {
            MaxError = max;
            MinError = min;
            SumOfSquaresOfErrors = sse;
            SumOfErrors = sum;
            IndexOfMaxError = 0;
            Count = count;
        }
    }
}
