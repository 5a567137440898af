/*
 * Wraps a realmatrix value and forwards almost every operation to RealMatrixOps. Returned matrices
 * are wrapped in new RealMatrix objects, and decomposition results are wrapped in their own types.
 * Operators cover matrix–matrix and matrix–scalar products, and matrix–vector products with the
 * vector on either side as double[], VectorNd or Vector3d. Static factories build zero, identity,
 * diagonal, tridiagonal and outer-product matrices, some through MathNet.Numerics dense builders
 * wrapped by realmatrix.NewMathNetNumericsMatrix, and build matrices from sequences of column or
 * row vectors. The indexer setter changes this instance in place, unlike the operators, which
 * return new instances.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace MathsLib {

 [Serializable]

 public partial class RealMatrix{
  /// <summary>
  /// The held matrix; rawMatrix returns this same value to assembly-internal callers.
  /// </summary>
  internal realmatrix matrix;
  
  internal realmatrix rawMatrix {
    get {
      return matrix;
    }
  }

  public int Columns {
    get {
      return RealMatrixOps.columns(matrix);
    }
  }
  
  public int Rows {
    get {
      return RealMatrixOps.rows(matrix);
    }
  }

  public bool IsFinite {
    get {
      return RealMatrixOps.isFinite(matrix);
    }
  }

  public bool IsSquare {
    get {
      var b = matrix;
      return RealMatrixOps.rows(b) == RealMatrixOps.columns(b);
    }
  }

  public IReadOnlyList<double> DiagonalElements {
    get {
      return (IReadOnlyList<double>)RealMatrixOps.diagonalElements(matrix);
    }
  }

  public RealMatrix Transpose {
    get {
      // Although this is a property, each read computes a new transposed matrix through
      // RealMatrixOps.tranpose.
      return new RealMatrix(RealMatrixOps.tranpose(matrix));
    }
  }

  public double Determinant() {
    return RealMatrixOps.determinant(matrix);
  }

  public RealSingularValueDecomposition GetSingularValueDecomposition() {
    return new RealSingularValueDecomposition(RealMatrixOps.svd(matrix));
  }

  public RealEigenDecomposition SolveEigensystem() {
    return new RealEigenDecomposition(RealMatrixOps.eigen(matrix));
  }

  public RealQRDecomposition GetQRDecomposition() {
    return new RealQRDecomposition(RealMatrixOps.qr(matrix));
  }

  public double this[int row, int col] {
    get {
      return RealMatrixOps.getElement(row, col, matrix);
    }
    set {
      // setElement returns nothing, so the write lands in the held matrix itself.
      RealMatrixOps.setElement(row, col, value, matrix);
    }
  }

  public VectorNd GetColumnVector(int col) {
    return new VectorNd(RealMatrixOps.columnVector(col, matrix));
  }
  
  public VectorNd GetRowVector(int row) {
   return new VectorNd(RealMatrixOps.rowVector(row, matrix));
  }

  public RealMatrix Pseudoinverse() {
    // A single decomposition supplies three matrices: U gets the left singular vectors, Sin the
    // right singular vectors, and V the singular values.
    RealSingularValueDecomposition svd = new RealSingularValueDecomposition(RealMatrixOps.svd(matrix));
    RealMatrix U = new RealMatrix(svd.svd.leftSingularVectors);
    RealMatrix Sin = new RealMatrix(svd.svd.rightSingularVectors);
    RealMatrix V = new RealMatrix(svd.svd.singularValues);

    // Scomp has V.Columns rows; SingularColumnProvider built from V produces each row from its
    // index, and FromRowVectors stacks the rows.
    FSharpFunc<int,double[]> initializer = new Adapters.SingularTriplets.SingularColumnProvider(V);
    RealMatrix Scomp = FromRowVectors(Microsoft.FSharp.Collections.SeqModule.Initialize(V.Columns,initializer));

    // Evaluated left to right as (Sinᵀ·Scomp)·Uᵀ, so the inner dimensions of each product must
    // agree.
    RealMatrix result = (Sin.Transpose)*Scomp*U.Transpose;
    return result;
  }

  public static RealMatrix operator*(RealMatrix mat1, RealMatrix mat2){
    return new RealMatrix(RealMatrixOps.multiplyMatrix(mat1.matrix,mat2.matrix));
  }
  
  public static RealMatrix operator*(RealMatrix mat, double scalar){
    return new RealMatrix(RealMatrixOps.multiplyScalar(scalar, mat.matrix));
  }
  
  public static RealMatrix operator*(double scalar, RealMatrix mat){
    // Both scalar orders call multiplyScalar, so k·M and M·k give the same result.
    return new RealMatrix(RealMatrixOps.multiplyScalar(scalar, mat.matrix));
  }

  public static Vector3d operator*(RealMatrix mat, Vector3d vec){
    // Returns the Vector3d from multiplyVector3d directly, with no RealMatrix wrapping.
    return RealMatrixOps.multiplyVector3d(vec, mat.matrix);
  }
  /// 	<summary>
  /// 	matrix * column vector
  /// 	</summary>
  public static double[] operator*(RealMatrix mat, double[] vec){
    return RealMatrixOps.multiplyArray(vec, mat.matrix);
  }

  public static VectorNd operator*(RealMatrix mat, VectorNd vec){
    // Same as the double[] product, reading the components array and wrapping the result in a
    // VectorNd.
    return new VectorNd(RealMatrixOps.multiplyArray(vec.components, mat.matrix));
  }

  /// 	<summary>
  /// 	array * matrix = column vector
  /// 	</summary>
  public static double[] operator*(double[] vec, RealMatrix mat){
    // The vector sits on the left (vec·mat) through preMultiplyArray, unlike operator*(mat, vec),
    // which multiplies on the right.
    return RealMatrixOps.preMultiplyArray(vec, mat.matrix);
  }

  public static VectorNd operator*(VectorNd vec, RealMatrix mat){
    return new VectorNd(RealMatrixOps.preMultiplyArray(vec.components, mat.matrix));
  }
  
  public static RealMatrix operator+(RealMatrix mat1, RealMatrix mat2){
    return new RealMatrix(RealMatrixOps.addMatrix(mat1.matrix,mat2.matrix));
  }
  
  public static RealMatrix operator-(RealMatrix mat1, RealMatrix mat2){
    return new RealMatrix(RealMatrixOps.subtractMatrix(mat1.matrix,mat2.matrix));
  }
  
  public static RealMatrix operator-(RealMatrix mat){
    int m = RealMatrixOps.rows(mat.matrix);
    int n = RealMatrixOps.columns(mat.matrix);
    // Computed as a dense m×n zero matrix minus mat, so the result is dense whatever mat's
    // storage, e.g. [[1,−2]] becomes [[−1,2]].
    return new RealMatrix(RealMatrixOps.subtractMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(m, n)), mat.matrix));
  }
  
  public static RealMatrix CreateDiagonalMatrix(double[] array){
    // The array becomes the main diagonal of a square dense matrix as wide as the array is long,
    // e.g. {2,3} gives [[2,0],[0,3]].
    return new RealMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfDiagonalArray(array)));
  }
  
  public static RealMatrix CreateTridiagonalMatrix(double[] diagonals, double[] upperOffDiagonal, double[] lowerOffDiagonal){
    return new RealMatrix(RealMatrixOps.initTriDiagonal(diagonals, upperOffDiagonal, lowerOffDiagonal));
  }
  
  public static RealMatrix CreateSymmetricTridiagonalMatrix(double[] diagonals, double[] offDiagonal){
    // The same offDiagonal array is passed as both the upper and the lower band, which makes the
    // result symmetric.
    return new RealMatrix(RealMatrixOps.initTriDiagonal(diagonals, offDiagonal, offDiagonal));
  }
  
  public static RealMatrix CreateIdentity(int size){
    return new RealMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseIdentity(size, size)));
  }
  
  public static RealMatrix CreateIdentity(int rows, int cols){
    // With unequal counts, DenseIdentity puts ones on the main diagonal up to min(rows, cols),
    // e.g. 2×3 gives [[1,0,0],[0,1,0]].
    return new RealMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseIdentity(rows, cols)));
  }

  public static RealMatrix CreateZeros(int size){
    return new RealMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(size, size)));
  }
  
  public static RealMatrix CreateZeros(int rows, int cols){
    return new RealMatrix(realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(rows, cols)));
  }
  
  public static RealMatrix FromColumnVectors(IEnumerable<Vector3d> vector3ds){
    // Each Vector3d becomes a three-element array, one column per vector; SeqModule.Map is lazy,
    // so the input is only enumerated when ofColumnVectors consumes it.
    return new RealMatrix(RealMatrixOps.ofColumnVectors(SeqModule.Map<Vector3d, double[]>(Adapters.SingularTriplets.Vector3ToArray.Instance, vector3ds)));
  }

  public static RealMatrix FromColumnVectors(IEnumerable<double[]> vectors){
    return new RealMatrix(RealMatrixOps.ofColumnVectors(vectors));
  }

  public static RealMatrix FromColumnVectors(IEnumerable<VectorNd> vectors){
    return new RealMatrix(RealMatrixOps.ofColumnVectors(SeqModule.Map<VectorNd, double[]>(Adapters.SingularTriplets.VectorToArray.Instance, vectors)));
  }

  public static RealMatrix FromRowVectors(IEnumerable<Vector3d> vectors){
    RealMatrix colMat = RealMatrix.FromColumnVectors(vectors);
    // Builds the column matrix and then transposes it, so each input becomes a row, e.g. two
    // Vector3d inputs give a 2×3 matrix.
    return new RealMatrix(RealMatrixOps.tranpose(colMat.matrix));
  }

  public static RealMatrix FromRowVectors(IEnumerable<double[]> vectors){
    RealMatrix colMat = new RealMatrix(RealMatrixOps.ofColumnVectors(vectors));
    return new RealMatrix(RealMatrixOps.tranpose(colMat.matrix));
  }

  public static RealMatrix FromRowVectors(IEnumerable<VectorNd> vectors){
    RealMatrix colMat = RealMatrix.FromColumnVectors(vectors);
    return new RealMatrix(RealMatrixOps.tranpose(colMat.matrix));
  }

  public static RealMatrix FromVectorOuterProduct(VectorNd vec1, VectorNd vec2){
    // A zero-based len(vec1)×len(vec2) array whose element (i, j) comes from the ComponentProduct
    // function built from vec1 and vec2, e.g. lengths 3 and 2 give a 3×2 matrix.
    double[,] array = Microsoft.FSharp.Collections.Array2DModule.InitializeBased<double>(0, 0, 
          Microsoft.FSharp.Collections.ArrayModule.Length(vec1.components), Microsoft.FSharp.Collections.ArrayModule.Length(vec2.components), new Adapters.SingularTriplets.ComponentProduct(vec1, vec2));
    return new RealMatrix(array);
  }

 }
}
