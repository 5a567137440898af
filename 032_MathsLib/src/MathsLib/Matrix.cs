/*
 * Static helpers that copy between .NET two-dimensional arrays and RealMatrix, reading the wrapped
 * matrix field only through RealMatrixOps. They also enumerate elements in row or column order and
 * wrap the eigen, singular value and QR decompositions in their own result types.
 */
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace MathsLib
{
  public static class Matrix
  {
    public static RealMatrix fromArray2D(double[,] a2d)
    {
      // The clone copies every double, so later writes to the caller's array do not reach the
      // matrix built from it.
      var a = (double[,])(a2d.Clone());
      return new RealMatrix(ref a);
    }

    public static double[,] toArray2D(RealMatrix mat)
    {
      var rows = RealMatrixOps.rows(mat.matrix);
      var cols = RealMatrixOps.columns(mat.matrix);
      // Filled element by element through getElement, with the row index as the first argument.
      var a2d = new double[rows, cols];
      for (int i = 0; i < rows; i++)
      {
        for (int j = 0; j < cols; j++) a2d[i, j] = RealMatrixOps.getElement(i, j, mat.matrix);
      }
      return a2d;
    }

    public static int columns(RealMatrix mat)
    {
      return RealMatrixOps.columns(mat.matrix);
    }

    public static int rows(RealMatrix mat)
    {
      return RealMatrixOps.rows(mat.matrix);
    }

    /// <summary>
    /// The iterator is lazy, so dimensions are read on the first MoveNext; [[1,2],[3,4]] yields 1,
    /// 2, 3, 4.
    /// </summary>
    public static IEnumerable<double> rowMajorSequence(RealMatrix mat)
    {
      var rows = RealMatrixOps.rows(mat.matrix);
      var cols = RealMatrixOps.columns(mat.matrix);
      for (int i = 0; i < rows; i++)
      {
        for (int j = 0; j < cols; j++) yield return RealMatrixOps.getElement(i, j, mat.matrix);
      }      
    }

    /// <summary>
    /// The loops are swapped, so [[1,2],[3,4]] yields 1, 3, 2, 4.
    /// </summary>
    public static IEnumerable<double> columnMajorSequence(RealMatrix mat)
    {
      var rows = RealMatrixOps.rows(mat.matrix);
      var cols = RealMatrixOps.columns(mat.matrix);
      for (int j = 0; j < cols; j++)
      {
        for (int i = 0; i < rows; i++) yield return RealMatrixOps.getElement(i, j, mat.matrix);
      }
    }

    public static RealEigenDecomposition eig(RealMatrix mat)
    {
      var eigd = RealMatrixOps.eigen(mat.matrix);
      return new RealEigenDecomposition(eigd);
    }

    public static RealSingularValueDecomposition svd(RealMatrix mat)
    {
      var svd = RealMatrixOps.svd(mat.matrix);
      return new RealSingularValueDecomposition(svd);
    }

    public static RealQRDecomposition qr(RealMatrix mat)
    {
      var qrd = RealMatrixOps.qr(mat.matrix);
      return new RealQRDecomposition(qrd);
    }
  }
}
