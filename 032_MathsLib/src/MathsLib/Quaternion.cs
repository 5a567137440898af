using System;

namespace MathsLib{

 // The constructors and the angle/axis form of Quaternion (the rest of the class is in Quaternions.cs).
 public partial class Quaternion {

  public Quaternion(double w, double x, double y, double z){
   this.w = w;
   this.x = x;
   this.y = y;
   this.z = z;
  }

  /// <summary>
  /// The pure quaternion (0, vec) that Rotate conjugates.
  /// </summary>
  public Quaternion(Vector3d vec) : this(0.0, vec.X, vec.Y, vec.Z){
  }

  /// <summary>
  /// The rotation angle of the quaternion taken as a rotation: 2 atan2(|v|, w), in [0, 2π].
  /// </summary>
  public Angle Angle(){
   var vectorMagnitude = Math.Sqrt(this.x*this.x+this.y*this.y+this.z*this.z);
   return MathsLib.Angle.CreateFromRadians(2.0*Math.Atan2(vectorMagnitude, this.w));
  }

  /// <summary>
  /// The unit rotation axis; the zero rotation has no axis and gives the x axis.
  /// </summary>
  public Vector3d Axis(){
   var vectorMagnitude = Math.Sqrt(this.x*this.x+this.y*this.y+this.z*this.z);
   if(vectorMagnitude == 0.0){
    return new Vector3d(1.0, 0.0, 0.0);
   }
   return new Vector3d(this.x/vectorMagnitude, this.y/vectorMagnitude, this.z/vectorMagnitude);
  }
 }
}
