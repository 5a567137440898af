using System;
using Microsoft.FSharp.Core;

namespace MathsLib{
[Serializable]
 public static class VectorExtensions{

  /// <summary>
  /// Appends w = 1 and multiplies, so the matrix must be 4 columns wide; its fourth column acts as
  /// the translation and the homogeneous output component is dropped without dividing by it.
  /// </summary>
  public static Vector3d AffineTransformBy(this Vector3d vec, RealMatrix mat){
   double[] affinevector = new double[]{vec.XComponent, vec.YComponent, vec.ZComponent, 1.0};
   var result = RealMatrixOps.multiplyArray(affinevector, mat.matrix);
   var num = result[0];
   var num2 = result[1];
   var num3 = result[2];

   return new Vector3d(num, num2, num3);
  }
 }

}
