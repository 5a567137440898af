/*
 * Builds 3×3 rotation matrices as RealMatrix values in three ways: from three angles, from an
 * angle and an axis, or from a quaternion. The quaternion version recovers the angle and axis and
 * then reuses the axis–angle builder. All angles are read through InPositiveRadians. LockingRandom
 * serves random numbers from a per-thread System.Random held in a ThreadLocal, so concurrent
 * callers do not share one generator.
 */
using System;
using static Microsoft.FSharp.Collections.Array2DModule;
using static System.Math;
using Microsoft.FSharp.Core;

namespace MathsLib{
 [Serializable]
 public class RotationRealMatrix{
  /// <summary>
  /// Each entry is a product of sines and cosines of theta, phi and psi; with all three angles zero
  /// the cosines are 1 and the sines 0, which gives the identity.
  /// </summary>
  public static RealMatrix CreateRotationMatrix(Angle theta, Angle phi, Angle psi){
    double[,] a;
    a = ZeroCreate<double>(3, 3);
    a[0, 0] = Cos(theta.InPositiveRadians) * Cos(psi.InPositiveRadians);
    a[0, 1] = Cos(phi.InPositiveRadians) * Sin(psi.InPositiveRadians) + Sin(phi.InPositiveRadians) * Sin(theta.InPositiveRadians) * Cos(psi.InPositiveRadians);
    a[0, 2] = Sin(phi.InPositiveRadians) * Sin(psi.InPositiveRadians) - Cos(phi.InPositiveRadians) * Sin(theta.InPositiveRadians) * Cos(psi.InPositiveRadians);
    a[1, 0] = -Cos(theta.InPositiveRadians) * Sin(psi.InPositiveRadians);
    a[1, 1] = Cos(phi.InPositiveRadians) * Cos(psi.InPositiveRadians) - Sin(phi.InPositiveRadians) * Sin(theta.InPositiveRadians) * Sin(psi.InPositiveRadians);
    a[1, 2] = Sin(phi.InPositiveRadians) * Cos(psi.InPositiveRadians) + Cos(phi.InPositiveRadians) * Sin(theta.InPositiveRadians) * Sin(psi.InPositiveRadians);
    a[2, 0] = Sin(theta.InPositiveRadians);
    a[2, 1] = -Sin(phi.InPositiveRadians) * Cos(theta.InPositiveRadians);
    a[2, 2] = Cos(phi.InPositiveRadians) * Cos(theta.InPositiveRadians);
    return new RealMatrix(a);
  }

  public static RealMatrix ArbitraryAxisRotationMatrix(Angle angle, Vector3d axis){
  double[,] mat = ZeroCreate<double>(3, 3);
  Vector3d u = axis.Normalised;

  // The axis is normalised first, so only its direction matters. Diagonal entries are cos θ +
  // u²(1−cos θ). Each off-diagonal pair shares the uᵢuⱼ(1−cos θ) term and differs only in the sign
  // of the sin θ term. E.g. 90° about (0,0,1) gives [0,0] = 0, [0,1] = 1, [1,0] = −1 and [2,2] =
  // 1.
  mat[0, 0] = Cos(angle.InPositiveRadians) + u.XComponent * u.XComponent * (1 - Cos(angle.InPositiveRadians));
  mat[1, 0] = u.XComponent * u.YComponent * (1 - Cos(angle.InPositiveRadians)) - u.ZComponent * Sin(angle.InPositiveRadians);
  mat[2, 0] = u.ZComponent * u.XComponent * (1 - Cos(angle.InPositiveRadians)) + u.YComponent * Sin(angle.InPositiveRadians);
  mat[0, 1] = u.XComponent * u.YComponent * (1 - Cos(angle.InPositiveRadians)) + u.ZComponent * Sin(angle.InPositiveRadians);
  mat[1, 1] = Cos(angle.InPositiveRadians) + u.YComponent * u.YComponent * (1 - Cos(angle.InPositiveRadians));
  mat[2, 1] = u.ZComponent * u.YComponent * (1 - Cos(angle.InPositiveRadians)) - u.XComponent * Sin(angle.InPositiveRadians);
  mat[0, 2] = u.XComponent * u.ZComponent * (1 - Cos(angle.InPositiveRadians)) - u.YComponent * Sin(angle.InPositiveRadians);
  mat[1, 2] = u.YComponent * u.ZComponent * (1 - Cos(angle.InPositiveRadians)) + u.XComponent * Sin(angle.InPositiveRadians);
  mat[2, 2] = Cos(angle.InPositiveRadians) + u.ZComponent * u.ZComponent * (1 - Cos(angle.InPositiveRadians));
  return new RealMatrix(mat);
  }

  /// <summary>
  /// Recovers angle = 2·acos(w) and axis = (x,y,z)/sin(angle/2); assumes a unit quaternion, and the
  /// identity quaternion gives sin 0 and so yields the identity matrix.
  /// </summary>
  public static RealMatrix ArbitraryAxisRotationMatrix(Quaternion q){
  // Clamping to [−1, 1] keeps Acos defined when rounding pushes |w| just past 1, e.g. w =
  // 1.0000000001 gives an angle of 0.
  var angle = 2.0*Acos(Min(1.0, Max(-1.0, q.w)));
  // The component test also catches w = −1: the angle is then 2π, and Sin(π) is a tiny nonzero
  // number in floating point rather than exactly 0.
  if (Sin(angle/2.0) == 0.0 || (q.x == 0.0 && q.y == 0.0 && q.z == 0.0))
   return ArbitraryAxisRotationMatrix(new Angle(0.0), new Vector3d(1.0, 0.0, 0.0));
  // Dividing by sin(angle/2) undoes the half-angle scaling, e.g. (cos 45°, 0, 0, sin 45°) gives a
  // 90° angle about (0,0,1).
  var axis = new Vector3d(q.x/Sin(angle/2.0),q.y/Sin(angle/2.0),q.z/Sin(angle/2.0));
  return ArbitraryAxisRotationMatrix(new Angle(angle),axis);
  }
 }
 [Serializable]
 public partial class LockingRandom{
  internal static System.Random seedGenerator = new System.Random();
  /// <summary>
  /// Value gives each thread its own System.Random instance.
  /// </summary>
  internal System.Threading.ThreadLocal<System.Random> localGenerator;

  public double NextDouble(){
   return this.localGenerator.Value.NextDouble();
  }

  public int Next(){
   return this.localGenerator.Value.Next();
  }

  public int Next(int max){
   // Follows System.Random: max is exclusive, and a negative max throws
   // ArgumentOutOfRangeException.
   return this.localGenerator.Value.Next(max);
  }

  public int Next(int min, int max){
   // min is inclusive and max exclusive; min greater than max throws ArgumentOutOfRangeException.
   return this.localGenerator.Value.Next(min, max);
  }

  public void NextBytes(Byte[] buffer){
   this.localGenerator.Value.NextBytes(buffer);
  }
 }

}
