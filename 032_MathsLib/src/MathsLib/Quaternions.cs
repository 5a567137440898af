/*
 * Represents quaternions as four doubles, with w as the scalar part and x, y, z as the vector
 * part, and implements their algebra. Multiply is the Hamilton product, Inverse divides the
 * conjugate by the squared magnitude, and quaternion division multiplies by that inverse. Rotation
 * helpers build unit quaternions from an angle and an axis, or from two pairs of vectors. Rotate
 * wraps a vector in a quaternion and applies q·v·q⁻¹. Most members go through Multiply, Inverse or
 * the scalar * operator, so changes to those three affect nearly everything else.
 */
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

  public double SqMagnitude(){
   // Sum of the squares of all four components, e.g. (1,2,2,0) gives 9; it is zero only for the
   // zero quaternion.
   return this.w*this.w+this.x*this.x+this.y*this.y+this.z*this.z;
  }
  
  public double Magnitude(){
   var quaternion = this;
   return System.Math.Sqrt(quaternion.SqMagnitude());
  }

  public Angle AngleDist(Quaternion other){
   // The quotient this·other⁻¹ is the quaternion r with r·other = this, and its Angle() is
   // returned.
   var quaternion = this/other;
   return quaternion.Angle();
  }
  
  public Quaternion Conjugate(){
   return new Quaternion(this.w, -this.x, -this.y, -this.z);
  }
  
  public Quaternion ConjugateBy(Quaternion p){
   // Computes p·this·p⁻¹; the order matters because quaternion multiplication is not commutative.
   Quaternion product = p*this;
   var pInverse = p.Inverse();
   return product*pInverse;
  }
  
  public Quaternion Inverse(){
   Quaternion conjugate = this.Conjugate();
   // Conjugate over |q|² gives q⁻¹ for any nonzero q, e.g. (2,0,0,0) becomes (0.5,0,0,0); for
   // Zero, 1/0 is infinity and infinity·0 is NaN, so no exception is raised.
   var sqMagnitude = this.SqMagnitude();
   return conjugate/sqMagnitude;
  }

  public Quaternion Multiply(Quaternion other){
   // Hamilton product. Worked example: i·j with this=(0,1,0,0) and other=(0,0,1,0) gives z = 1·1 =
   // 1 and every other term 0, so the result is k; swapping the operands gives −k.
   var w = this.w*other.w-this.x*other.x-this.y*other.y-this.z*other.z;
   var x = this.w*other.x+this.x*other.w+this.y*other.z-this.z*other.y;
   var y = this.w*other.y-this.x*other.z+this.y*other.w+this.z*other.x;
   var z = this.w*other.z+this.x*other.y-this.y*other.x+this.z*other.w;
   return new Quaternion(w, x, y, z);
  }

  public Vector3d Rotate(Vector3d vec){
   // Using Inverse rather than Conjugate makes the magnitude of a non-unit q cancel out, so only
   // its rotation acts; the w part of the product is dropped.
   Quaternion vecQuaternion = new Quaternion(vec);
   var rotated = this.Multiply(vecQuaternion);
   var inverse = this.Inverse();
   Quaternion product = rotated.Multiply(inverse);
   var result = new Vector3d(product.x, product.y, product.z);
   return result;
  }

  public Vector3d ToVector3d(){
   double x = this.x;
   double y = this.y;
   double z = this.z;
   return new Vector3d(x, y, z);
  }
  
  public Quaternion Versor(){
   // An exact comparison against Zero, so only a quaternion with all four components exactly 0
   // throws; a tiny nonzero one is scaled up.
   if(LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Quaternion>(this, Quaternion.Zero)){
    var ex = new System.DivideByZeroException("The versor of the zero quaternion is undefined and involves divide by 0");
    throw ex;
   }
   var d = System.Math.Sqrt(this.SqMagnitude());
   var result = this/d;
   return result;
  }

  public static Quaternion Pow(Quaternion q, double alpha){
   // Raises the norm to alpha and multiplies the angle by alpha about the same axis, e.g. norm 4
   // with alpha 0.5 gives a scaled norm of 2 and half the angle.
   var scaledNorm = System.Math.Pow(System.Math.Sqrt(q.SqMagnitude()), alpha);
   var rotation = Quaternion.FromAngleAndAxis(q.Angle()*alpha, q.Axis());
   return scaledNorm*rotation;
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
   // Multiplies by the reciprocal; a zero scalar yields infinite or NaN components rather than an
   // exception.
   var reciprocal = 1.0/scalar;
   return reciprocal*quat;
  }
  
  public static Quaternion operator/(Quaternion first, Quaternion second){
   // Right division, first·second⁻¹, which differs from second⁻¹·first.
   var secondInverse = second.Inverse();
   return first*secondInverse;
  }
  
  public static Quaternion operator*(Quaternion first, Quaternion second){
   return first.Multiply(second);
  }
  
  public static Quaternion operator+(Quaternion first, Quaternion second){
   var w = first.w+second.w;
   var x = first.x+second.x;
   var y = first.y+second.y;
   var z = first.z+second.z;
   return new Quaternion(w, x, y, z);
  }

  public static Quaternion operator-(Quaternion first, Quaternion second){
   var negatedSecond = -second;
   return first+negatedSecond;
  }
  
  public static Quaternion operator-(Quaternion q){
   return -1.0*q;
  }
  
  public static Quaternion FromAngleAndAxis(Angle angle, Vector3d axis){
   // Half-angle form (cos θ/2, sin θ/2·û); the axis is normalised, so its length is irrelevant,
   // e.g. 180° about (0,0,5) gives about (0,0,0,1).
   var sinHalfAngle = System.Math.Sin(angle.InPositiveRadians/2.0);
   var unitAxis = axis.Normalised;
   return new Quaternion(System.Math.Cos(angle.InPositiveRadians/2.0), unitAxis.XComponent*sinHalfAngle, unitAxis.YComponent*sinHalfAngle, unitAxis.ZComponent*sinHalfAngle);
  }

  public static Quaternion RotationQuaternion(Vector3d axis, Angle angle){
   return Quaternion.FromAngleAndAxis(angle, axis);
  }

  public static Quaternion RotationQuaternion(double x, double y, double z, Angle angle){
   return Quaternion.FromAngleAndAxis(angle, new Vector3d(x, y, z));
  }

  public static Quaternion FromVectors(Vector3d before0, Vector3d before1, Vector3d after0, Vector3d after1){
   // The alignment from QuaternionBuilder.FromVectors(before0, after0) is applied first; the
   // remaining twist about after0 is measured on the parts of rotated before1 and of after1 that
   // are perpendicular to after0.
   var alignment = Adapters.QuaternionBuilder.FromVectors(before0, after0);
   var rotatedBefore1 = alignment.Rotate(before1);
   var beforeResidual = rotatedBefore1-rotatedBefore1.Projection(after0);
   var afterResidual = after1-after1.Projection(after0);
   var angle = beforeResidual.AngleBetween(afterResidual);
   // The sign of the cross product along after0 picks +after0 or −after0 as the axis, so the
   // unsigned angle turns beforeResidual toward afterResidual.
   var turnAxis = beforeResidual.Cross(afterResidual).Dot(after0) < 0.0 ? Vector3d.Zero-after0 : after0;
   // A residual that is exactly zero means before1 (after alignment) or after1 lies along after0,
   // which leaves the twist undefined, so an ArgumentException follows.
   if(!LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Vector3d>(afterResidual, Vector3d.Zero) && !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<Vector3d>(beforeResidual, Vector3d.Zero)){
    // Under Rotate, the product twist·alignment applies the alignment first and then the twist.
    var result = Quaternion.FromAngleAndAxis(angle, turnAxis).Multiply(alignment);
    return result;
   }
   var ex = new System.ArgumentException("Vectors not enough to define rotation, some must have been parallel");
   throw ex;
  }

  public override Boolean Equals(object obj) {
   if(!(obj is Quaternion)){
    return false;
   }
   var q = (Quaternion)obj;
   var thisW = this.w;
   var thisX = this.x;
   var thisY = this.y;
   var thisZ = this.z;
   var qW = q.w;
   var qX = q.x;
   var qY = q.y;
   var qZ = q.z;
   // Plain == on each component with no tolerance, so rounding differences make two quaternions
   // unequal, and a NaN component makes a quaternion unequal even to itself.
   if(thisW == qW && thisX == qX && thisY == qY){
    return thisZ == qZ;
   }
   return false;
  }
  
  public override Int32 GetHashCode(){
   // Mixes x, y and z with the multiplier 104729 and then adds w; it reads the same four fields as
   // Equals, so equal quaternions hash equally.
   var hash = -1917366821;
   hash = (hash + this.x.GetHashCode())*104729;
   hash = (hash + this.y.GetHashCode())*104729;
   hash = (hash + this.z.GetHashCode())*104729;
   return hash + this.w.GetHashCode();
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
