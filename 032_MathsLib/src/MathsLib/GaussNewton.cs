/*
 * Solves a system of scalar functions of a vector by Gauss–Newton iteration with
 * forward-difference derivatives. partial estimates one derivative, and jacobianRow and jacobian
 * stack these estimates into a matrix with one row per function. nextEstimate combines the
 * function values with that matrix's pseudoinverse and subtracts the result from the current
 * point. RunIterations repeats nextEstimate, passing each old and new point to a caller-supplied
 * convergence criterion. It stops on convergence, when iterations run out, or on a status with tag
 * 3. residual reports the root-mean-square of the function values at a point.
 */
using System;
using System.Runtime.CompilerServices;
using LanguagePrimitives = Microsoft.FSharp.Core.LanguagePrimitives;
using ErrorStrings = Microsoft.FSharp.Core.LanguagePrimitives.ErrorStrings;
using SourceConstructFlags = Microsoft.FSharp.Core.SourceConstructFlags;
using CompilationMappingAttribute = Microsoft.FSharp.Core.CompilationMappingAttribute;
using System.Collections.Generic;
using static MathsLib.Iteration;
using Microsoft.FSharp.Core;

namespace MathsLib
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class GaussNewton
    {
        [CompilationArgumentCounts(new int[]
        {
            1,
            1,
            1,
            1,
            1
        })]
        public static double @partial(int dimension, double epsilon, FSharpFunc<VectorNd, double> func, VectorNd point, int j)
        {
            // A negative dimension throws before func is called. The message names the parameter
            // count.
            if (dimension < 0)
            {
                throw new ArgumentException(string.Format("{0}\n{1} = {2}", ErrorStrings.InputMustBeNonNegativeString, "count", dimension), "count");
            }
            // The step vector has dimension components, the i-th being oa(epsilon, j, i).
            // jacobianRow passes its column index as j.
            VectorNd step = new VectorNd(((Func<double[]>)(() =>
            {
                double[] components = new double[dimension];
                for (int i = 0; i < components.Length; i++)
                {
                    components[i] = GaussNewton.oa(epsilon, j, i);
                }
                return components;
            }))());
            double valueAtPoint = func.Invoke(point);
            // Forward difference, with func called twice per call. For example, values 2.0 at
            // point and 2.5 at point + step, with epsilon 0.5, give 1.0.
            return (func.Invoke(point + step) - valueAtPoint) / epsilon;
        }

        [CompilationArgumentCounts(new int[]
        {
            1,
            1,
            1,
            1
        })]
        internal static double[] jacobianRow(int dimension, double epsilon, VectorNd point, FSharpFunc<VectorNd, double> func)
        {
            if (dimension < 0)
            {
                throw new ArgumentException(string.Format("{0}\n{1} = {2}", ErrorStrings.InputMustBeNonNegativeString, "count", dimension), "count");
            }
            // Entry i is partial with i as j, so the row has dimension entries and costs
            // 2·dimension calls of func.
            return ((Func<double[]>)(() =>
            {
                double[] row = new double[dimension];
                for (int i = 0; i < row.Length; i++)
                {
                    row[i] = GaussNewton.@partial(dimension, epsilon, func, point, i);
                }
                return row;
            }))();
        }

        [CompilationArgumentCounts(new int[]
        {
            1,
            1,
            1,
            1
        })]
        internal static RealMatrix jacobian(int dimension, double epsilon, FSharpFunc<VectorNd, double>[] funcs, VectorNd point)
        {
            if (funcs == null)
            {
                throw new ArgumentNullException("array");
            }
            // One row per function, so the matrix is funcs.Length by dimension. For example, 3
            // functions in 2 unknowns give a 3×2 matrix.
            IEnumerable<double[]> rows = ((Func<double[][]>)(() =>
            {
                double[][] rowArrays = new double[funcs.Length][];
                for (int i = 0; i < rowArrays.Length; i++)
                {
                    rowArrays[i] = GaussNewton.jacobianRow(dimension, epsilon, point, funcs[i]);
                }
                return rowArrays;
            }))();
            return RealMatrix.FromRowVectors(rows);
        }

        [CompilationArgumentCounts(new int[]
        {
            1,
            1,
            1,
            1
        })]
        internal static VectorNd nextEstimate(int dimension, double epsilon, FSharpFunc<VectorNd, double>[] funcs, VectorNd point)
        {
            RealMatrix jacobianMatrix = GaussNewton.jacobian(dimension, epsilon, funcs, point);
            if (funcs == null)
            {
                throw new ArgumentNullException("array");
            }
            // values holds each function at the current point, in the same order as the Jacobian
            // rows.
            VectorNd values = new VectorNd(((Func<double[]>)(() =>
            {
                double[] residuals = new double[funcs.Length];
                for (int i = 0; i < residuals.Length; i++)
                {
                    residuals[i] = funcs[i].Invoke(point);
                }
                return residuals;
            }))());
            RealMatrix pseudoinverse = jacobianMatrix.Pseudoinverse();
            // The function values are combined with the Jacobian's pseudoinverse by multiplyArray,
            // and that correction is subtracted from the current point to give the next estimate.
            VectorNd correction = new VectorNd(RealMatrixOps.multiplyArray(values.components, pseudoinverse.matrix));
            return point - correction;
        }

        internal static IterationResult<VectorNd, Tuple<TConverged, int>, TTimedOut> RunIterations<TConverged, TTimedOut>(FSharpFunc<FSharpFunc<VectorNd, double>[], FSharpFunc<VectorNd, FSharpFunc<VectorNd, ConvergenceStatus<TConverged, TTimedOut, Unit>>>> convergenceCriterion, int dimension, double epsilon, int maxiterations, FSharpFunc<VectorNd, double>[] funcs, VectorNd point, ConvergenceStatus<TConverged, TTimedOut, Unit> convergedOutput, int remainingIterations)
        {
            while (true)
            {
                // A negative count breaks out to the ArgumentException after the loop.
                if (remainingIterations < 0)
                {
                    break;
                }
                // Convergence is tested before the iteration limit, so a status that converged on
                // the last allowed step is still reported as converged. The count is the steps
                // taken: maxiterations 10, entered with 10 remaining and converging with 7 left,
                // reports 3.
                if (convergedOutput is ConvergenceStatus<TConverged, TTimedOut, Unit>.HasConverged converged)
                {
                    TConverged payload = converged.item;
                    return IterationResult<VectorNd, Tuple<TConverged, int>, TTimedOut>.NewConverged(point, new Tuple<TConverged, int>(payload, maxiterations - remainingIterations));
                }
                // NotYetConverged ends the run only once no iterations remain, returning the last
                // estimate with the status's item.
                if (convergedOutput is ConvergenceStatus<TConverged, TTimedOut, Unit>.NotYetConverged notYetConverged && remainingIterations == 0)
                {
                    return IterationResult<VectorNd, Tuple<TConverged, int>, TTimedOut>.NewTimedOut(point, notYetConverged.item);
                }
                if (convergedOutput.Tag == 3)
                {
                    return IterationResult<VectorNd, Tuple<TConverged, int>, TTimedOut>.NotDone;
                }
                VectorNd nextPoint = GaussNewton.nextEstimate(dimension, epsilon, funcs, point);
                // The criterion sees the functions, the previous point and the new point. Its
                // status is checked at the top of the next pass, before any further step.
                ConvergenceStatus<TConverged, TTimedOut, Unit> nextStatus = convergenceCriterion.Invoke(funcs).Invoke(point).Invoke(nextPoint);
                remainingIterations--;
                convergedOutput = nextStatus;
                point = nextPoint;
            }
            throw new ArgumentException("maxiterations canot be negative");
        }

        [CompilationArgumentCounts(new int[]
        {
            1,
            1
        })]
        public static double residual<T>(FSharpFunc<T, double>[] funcs, T point)
        {
            if (funcs == null)
            {
                throw new ArgumentNullException("array");
            }
            double[] squares = ((Func<double[]>)(() =>
            {
                double[] squared = new double[funcs.Length];
                for (int i = 0; i < squared.Length; i++)
                {
                    double value = funcs[i].Invoke(point);
                    squared[i] = value * value;
                }
                return squared;
            }))();
            if (squares == null)
            {
                throw new ArgumentNullException("array");
            }
            // An empty funcs array throws here, before the division by the count.
            if (squares.Length == 0)
            {
                throw new ArgumentException(LanguagePrimitives.ErrorStrings.InputArrayEmptyString, "array");
            }
            double sum = 0.0;
            for (int i = 0; i < squares.Length; i++)
            {
                sum += squares[i];
            }
            int count = squares.Length;
            // Root-mean-square of the values. For example, values 3 and 4 give squares 9 and 16,
            // mean 12.5, and a result of about 3.54.
            return Math.Sqrt(sum / count);
        }
    }
}
