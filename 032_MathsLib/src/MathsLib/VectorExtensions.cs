/*
 * Transforms a 3D point in homogeneous form: it appends 1.0, multiplies by the matrix through
 * multiplyArray, and keeps the first three results.
 */
using System;
using Microsoft.FSharp.Core;

namespace MathsLib{
[Serializable]
 public static class VectorExtensions{

  public static Vector3d AffineTransformBy(this Vector3d vec, RealMatrix mat){
   double[] affinevector = new double[]{vec.XComponent, vec.YComponent, vec.ZComponent, 1.0};
   var result = RealMatrixOps.multiplyArray(affinevector, mat.matrix);
   var x = result[0];
   var y = result[1];
   var z = result[2];

   return new Vector3d(x, y, z);
  }
 }

}
