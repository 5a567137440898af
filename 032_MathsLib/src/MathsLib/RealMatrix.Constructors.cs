namespace MathsLib {

 // The constructors of RealMatrix (the rest of the class is in RealMatrix.Operations.cs).
 public partial class RealMatrix{

  internal RealMatrix(realmatrix matrix){
    this.matrix = matrix;
  }

  /// <summary>
  /// Copies the array into a dense matrix: element [i, j] becomes row i, column j.
  /// </summary>
  public RealMatrix(double[,] array){
    this.matrix = realmatrix.NewMathNetNumericsMatrix(MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(array));
  }

  public RealMatrix(ref double[,] array) : this(array){
  }
 }
}
