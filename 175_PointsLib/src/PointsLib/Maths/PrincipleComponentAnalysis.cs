/*
 * Performs principal component analysis on a 3D point set. Each point is centred on the set's
 * mean, the centred points are stacked as matrix columns, and the matrix is decomposed. The SVD
 * path decomposes the 3×n matrix directly. The eigen path first forms the 3×3 scatter matrix M·Mᵀ
 * and solves its eigensystem. CornerPenalty scores the spread of an SVD's singular values.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Quotations;

namespace PointsLib.Maths
{
    [global::Microsoft.FSharp.Core.CompilationMapping((global::Microsoft.FSharp.Core.SourceConstructFlags)7)]
    public static partial class PrincipleComponentAnalysis
    {
        public static global::MathsLib.RealSingularValueDecomposition CalculatePCASVD<a>(I3DPointSet<a> pointset) where a : I3DCoordinate
        {
            // An empty set never reaches the matrix code; it goes to the reflective
            // argument-exception helper with the parameter's quoted name.
            if (SeqModule.IsEmpty<a>((IEnumerable<a>)pointset))
            {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<global::MathsLib.RealSingularValueDecomposition>(
                            FSharpExpr.Cast<I3DPointSet<a>>(FSharpExpr.ValueWithName<I3DPointSet<a>>(pointset, "pointset")), "Cannot calculate PCA of empty set");
            }
            // Each point becomes [x−meanX, y−meanY, z−meanZ], so points (0,0,0) and (2,4,6) with
            // mean (1,2,3) give [−1,−2,−3] and [1,2,3].
            IEnumerable<double[]> rows = SeqModule.Map<a, double[]>(new PrincipleComponentAnalysis.CentringMapper<a>(pointset), (IEnumerable<a>)pointset);
            // Each centred point is one column, so n points give a 3×n matrix.
            global::MathsLib.RealMatrix pointMatrix = global::MathsLib.RealMatrix.FromColumnVectors(rows);
            return pointMatrix.GetSingularValueDecomposition();
        }

        public static global::MathsLib.RealEigenDecomposition CalculatePCAEigen<a>(I3DPointSet<a> pointset) where a : I3DCoordinate
        {
            if (SeqModule.IsEmpty<a>((IEnumerable<a>)pointset))
            {
                return PointsLib.Utility.ReflectionUtils.raiseReflectiveArgumentException<global::MathsLib.RealEigenDecomposition>(
                            FSharpExpr.Cast<I3DPointSet<a>>(FSharpExpr.ValueWithName<I3DPointSet<a>>(pointset, "pointset")), "Cannot calculate PCA of empty set");
            }
            IEnumerable<double[]> rows = SeqModule.Map<a, double[]>(new PrincipleComponentAnalysis.CentringMapperCopy<a>(pointset), (IEnumerable<a>)pointset);
            global::MathsLib.RealMatrix pointMatrix = global::MathsLib.RealMatrix.FromColumnVectors(rows);
            global::MathsLib.RealMatrix scatter;
            {
                global::MathsLib.RealMatrix transpose = pointMatrix.Transpose;
                // A 3×n matrix times its n×3 transpose gives the 3×3 scatter matrix, whose
                // eigenvectors are the principal axes.
                scatter = pointMatrix * transpose;
            }
            return scatter.SolveEigensystem();
        }

        public static double CornerPenalty(global::MathsLib.RealSingularValueDecomposition svd)
        {
            // The sort is ascending, so index 0 holds the smallest singular value and index 2 the
            // largest. At least three values are needed.
            double[] array = SeqModule.ToArray<double>(SeqModule.Sort<double>((IEnumerable<double>)svd.SingularValues.DiagonalElements));
            var smallestVal = array[2];
            // Singular values are non-negative, so a zero largest value means all of them are
            // zero, and returning 1 avoids a division by zero.
            if (smallestVal == 0.0)
            {
                return 1.0;
            }
            // This is the gap between the largest and smallest values relative to the largest,
            // which lies in [0,1]. For example, values 4, 2, 1 give (4−1)/4 = 0.75.
            return (array[2] - array[0]) / array[2];
        }

        [Serializable]
        internal sealed class CentringMapper<a> : FSharpFunc<a, double[]> where a : I3DCoordinate
        {
            public I3DPointSet<a> pointset;

            [DebuggerNonUserCode]
            internal CentringMapper(I3DPointSet<a> pointset)
            {
                this.pointset = pointset;
            }

            /// <summary>
            /// Invoke runs once per point during the map, and each call reads the set's means
            /// again.
            /// </summary>
            public override double[] Invoke(a pt)
            {
                double[] returnableArray = new double[3];
                returnableArray[0] = pt.X - pointset.MeanX;
                returnableArray[1] = pt.Y - pointset.MeanY;
                returnableArray[2] = pt.Z - pointset.MeanZ;
                return returnableArray;
            }
        }

        [Serializable]
        internal sealed class CentringMapperCopy<a> : FSharpFunc<a, double[]> where a : I3DCoordinate
        {
            public I3DPointSet<a> pointset;

            [DebuggerNonUserCode]
            internal CentringMapperCopy(I3DPointSet<a> pointset)
            {
                this.pointset = pointset;
            }

            public override double[] Invoke(a pt)
            {
                double[] returnableArray = new double[3];
                returnableArray[0] = pt.X - pointset.MeanX;
                returnableArray[1] = pt.Y - pointset.MeanY;
                returnableArray[2] = pt.Z - pointset.MeanZ;
                return returnableArray;
            }
        }
    }
}
