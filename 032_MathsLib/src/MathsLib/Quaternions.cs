using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace MathsLib{

 [Serializable]
 public partial class Quaternion {

  internal double z;

  internal double y;

  internal double x;

  internal double w;

  internal Vector3d vectorPart(){
    var quaternion = this;
    return new Vector3d(quaternion.X, quaternion.Y, quaternion.Z);
  }

  public double W {
   get {
    double result = this.w;
    return result;
   }
  }

  public double X {
   get {
    double result = this.x;
    return result;
   }
  }

  public double Y {
   get {
    double result = this.y;
    return result;
   }
  }

  public double Z {
   get {
    double result = this.z;
    return result;
   }
  }

  /// <summary>
  /// The squared norm involves no square root; Inverse and Versor divide by it or by its root.
  /// </summary>
  public double SqMagnitude(){
   return this.w*this.w+this.x*this.x+this.y*this.y+this.z*this.z;
  }
  
  public double Magnitude(){
   var quaternion = this;
   return System.Math.Sqrt(quaternion.SqMagnitude());
  }

  /// <summary>
  /// Takes the angle of this * other⁻¹, which is the rotation that carries other onto this; other
  /// must not be zero.
  /// </summary>
  public Angle AngleDist(Quaternion other){
   var quaternion = this/other;
   return quaternion.Angle();
  }
  
  public Quaternion Conjugate(){
   return new Quaternion(this.w, -this.x, -this.y, -this.z);
  }
  
  /// <summary>
  /// Computes p * this * p⁻¹; when p is not a unit quaternion, Inverse still gives the exact
  /// inverse because it divides by the squared norm.
  /// </summary>
  public Quaternion ConjugateBy(Quaternion p){
   Quaternion p2 = p*this;
   var quaternion2 = p.Inverse();
   return p2*quaternion2;
  }
  
  /// <summary>
  /// q⁻¹ = conj(q)/|q|²; for the zero quaternion this divides by 0 and gives non-finite components
  /// instead of throwing.
  /// </summary>
  public Quaternion Inverse(){
   Quaternion quaternion = this.Conjugate();
   var num = this.SqMagnitude();
   return quaternion/num;
  }

  /// <summary>
  /// Hamilton product, which is not commutative: a.Multiply(b) generally differs from
  /// b.Multiply(a).
  /// </summary>
  public Quaternion Multiply(Quaternion other){
   var w2 = this.w*other.w-this.x*other.x-this.y*other.y-this.z*other.z;
   var x2 = this.w*other.x+this.x*other.w+this.y*other.z-this.z*other.y;
   var y2 = this.w*other.y-this.x*other.z+this.y*other.w+this.z*other.x;
   var z2 = this.w*other.z+this.x*other.y-this.y*other.x+this.z*other.w;
   return new Quaternion(w2, x2, y2, z2);
  }

  /// <summary>
  /// Rotates as q v q⁻¹, with v taken as a pure quaternion; because q⁻¹ is used rather than the
  /// conjugate, q need not be normalised.
  /// </summary>
  public Vector3d Rotate(Vector3d vec){
   Quaternion vecQuaternion = new Quaternion(vec);
   var rotated = this.Multiply(vecQuaternion);
   var inverse = this.Inverse();
   Quaternion quaternion = rotated.Multiply(inverse);
   var result = new Vector3d(quaternion.x, quaternion.y, quaternion.z);
   return result;
  }

  public Vector3d ToVector3d(){
   double result = this.x;
   double result2 = this.y;
   double result3 = this.z;
   return new Vector3d(result, result2, result3);
  }
  
  /// <summary>
  /// Comparing against Zero is exact, so a tiny non-zero quaternion passes this check and yields a
  /// large but finite result.
  /// </summary>
  public Quaternion Versor(){
   if(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Quaternion>(this, Quaternion.Zero)){
    var ex = new System.DivideByZeroException("The versor of the zero quaternion is undefined and involves divide by 0");
    throw ex;
   }
   var d = System.Math.Sqrt(this.SqMagnitude());
   var result = this/d;
   return result;
  }

  /// <summary>
  /// Scales the rotation angle by alpha and raises the norm to alpha; for example, q with norm 4
  /// and alpha 0.5 gives norm 2 at half the angle.
  /// </summary>
  public static Quaternion Pow(Quaternion q, double alpha){
   var num = System.Math.Pow(System.Math.Sqrt(q.SqMagnitude()), alpha);
   var quaternion = Quaternion.FromAngleAndAxis(q.Angle()*alpha, q.Axis());
   return num*quaternion;
  }

  public static Quaternion operator*(double scalar, Quaternion quat){
   double w = scalar*quat.w;
   double x = scalar*quat.x;
   double y = scalar*quat.y;
   double z = scalar*quat.z;
   var result = new Quaternion(w, x, y, z);
   return result;
  }

  public static Quaternion operator*(Quaternion quat, double scalar){
   return scalar*quat;
  }

  public static Quaternion operator/(Quaternion quat, double scalar){
   var scalar2 = 1.0/scalar;
   return scalar2*quat;
  }
  
  public static Quaternion operator/(Quaternion first, Quaternion second){
   var quaternion = second.Inverse();
   return first*quaternion;
  }
  
  public static Quaternion operator*(Quaternion first, Quaternion second){
   return first.Multiply(second);
  }
  
  /// <summary>
  /// The locals are named x, y, z, z2 but hold w, x, y, z in that order, matching the constructor.
  /// </summary>
  public static Quaternion operator+(Quaternion first, Quaternion second){
   var x = first.w+second.w;
   var y = first.x+second.x;
   var z = first.y+second.y;
   var z2 = first.z+second.z;
   return new Quaternion(x, y, z, z2);
  }

  public static Quaternion operator-(Quaternion first, Quaternion second){
   var quaternion = -second;
   return first+quaternion;
  }
  
  public static Quaternion operator-(Quaternion q){
   return -1.0*q;
  }
  
  /// <summary>
  /// Only the direction of axis is used because it is normalised first; the half angle gives the
  /// usual unit rotation quaternion.
  /// </summary>
  public static Quaternion FromAngleAndAxis(Angle angle, Vector3d axis){
   var sinHalfAngle = System.Math.Sin(angle.InPositiveRadians/2.0);
   var axis2 = axis.Normalised;
   return new Quaternion(System.Math.Cos(angle.InPositiveRadians/2.0), axis2.XComponent*sinHalfAngle, axis2.YComponent*sinHalfAngle, axis2.ZComponent*sinHalfAngle);
  }

  public static Quaternion RotationQuaternion(Vector3d axis, Angle angle){
   return Quaternion.FromAngleAndAxis(angle, axis);
  }

  public static Quaternion RotationQuaternion(double x, double y, double z, Angle angle){
   return Quaternion.FromAngleAndAxis(angle, new Vector3d(x, y, z));
  }

  /// <summary>
  /// First aligns before0 with after0, then turns about after0 so the parts of before1 and after1
  /// perpendicular to after0 line up.
  /// </summary>
  public static Quaternion FromVectors(Vector3d before0, Vector3d before1, Vector3d after0, Vector3d after1){
   var quaternion = Adapters.QuaternionBuilder.FromVectors(before0, after0);
   var rotatedBefore1 = quaternion.Rotate(before1);
   var beforeResidual = rotatedBefore1-rotatedBefore1.Projection(after0);
   var afterResidual = after1-after1.Projection(after0);
   var angle = beforeResidual.AngleBetween(afterResidual);
   var turnAxis = beforeResidual.Cross(afterResidual).Dot(after0) < 0.0 ? Vector3d.Zero-after0 : after0;
   // If either perpendicular part is zero, the second rotation is undefined and the call throws.
   if(!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Vector3d>(afterResidual, Vector3d.Zero) && !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Vector3d>(beforeResidual, Vector3d.Zero)){
    var result = Quaternion.FromAngleAndAxis(angle, turnAxis).Multiply(quaternion);
    return result;
   }
   var ex = new System.ArgumentException("Vectors not enough to define rotation, some must have been parallel");
   throw ex;
  }

  /// <summary>
  /// Exact component equality with no tolerance; a quaternion and its negative rotate the same way
  /// but compare unequal.
  /// </summary>
  public override Boolean Equals(object obj) {
   if(!(obj is Quaternion)){
    return false;
   }
   var q = (Quaternion)obj;
   var w2 = this.w;
   var x2 = this.x;
   var y2 = this.y;
   var z2 = this.z;
   var w3 = q.w;
   var x3 = q.x;
   var y3 = q.y;
   var z3 = q.z;
   if(w2 == w3 && x2 == x3 && y2 == y3){
    return z2 == z3;
   }
   return false;
  }
  
  public override Int32 GetHashCode(){
   var num = -1917366821;
   num = (num + this.x.GetHashCode())*104729;
   num = (num + this.y.GetHashCode())*104729;
   num = (num + this.z.GetHashCode())*104729;
   return num + this.w.GetHashCode();
  }
  public static Quaternion Zero{
    get{
      return new Quaternion(0.0,0.0,0.0,0.0);
    }
  }

  public static Quaternion One{
    get{
      return new Quaternion(1.0,0.0,0.0,0.0);
    }
  }
 }
}
