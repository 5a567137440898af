/*
 * Models angles in radians and Cartesian vectors. AngleDifference holds an unbounded signed radian
 * amount. Angle wraps an AngleType that is either a radian value or a separate two-pi case. Every
 * Angle built from a double goes through the constructor that wraps it into (-π, π], so each
 * operator returning an Angle wraps again, while AngleDifference arithmetic never wraps. Vector2d
 * and Vector3d give component arithmetic, dot products, normalisation and projections, and their
 * AngleBetween methods return Angle values. All four types carry DataContract attributes, and the
 * structs' GetKnownTypes names the AngleType case types for the serialiser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace MathsLib
{
  /// <summary>
  /// Signed angular amount in radians with no wrapping, so 3π stays 3π. Adding it to an Angle is
  /// the point where wrapping happens.
  /// </summary>
  [Serializable]
  [DataContract(IsReference = false)]
  [KnownType("GetKnownTypes")]
  public struct AngleDifference : IEquatable<AngleDifference>, IComparable, IStructuralEquatable, IComparable<AngleDifference>, IStructuralComparable
  {
    [DataMember(Name = "Diff")]
    internal double diff;

    public int CompareTo(AngleDifference obj)
    {
      // The comparer is fetched up front but is used only by the final fallback.
      IComparer genericComparer = LanguagePrimitives.GenericComparer;

      double i = this.diff;
      double j = obj.diff;
      if (i < j)
      {
        return -1;
      }
      if (i > j)
      {
        return 1;
      }
      if (i == j)
      {
        return 0;
      }
      // Reached only when none of <, > or == holds, which means at least one value is NaN. The
      // ordering is then left to the F# generic comparison.
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(genericComparer, i, j);
    }

    public int CompareTo(object obj)
    {
      return CompareTo((AngleDifference)obj);
    }

    /// <summary>
    /// Same ordering as the typed CompareTo, but the NaN fallback uses the supplied comparer.
    /// Casting a non-AngleDifference object throws InvalidCastException.
    /// </summary>
    public int CompareTo(object obj, IComparer comp)
    {
      AngleDifference angleDifference = (AngleDifference)obj;
      double i = this.diff;
      double j = angleDifference.diff;
      if (i < j)
      {
        return -1;
      }
      if (i > j)
      {
        return 1;
      }
      if (i == j)
      {
        return 0;
      }
      return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comp, i, j);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      // The hash mixing starts from hash = 0, so the shifts add nothing; the result is the
      // comparer's hash of diff plus a fixed constant.
      hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, this.diff) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

     public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    /// <summary>
    /// The comparer is ignored and plain == is used, so a NaN diff is never equal here, even to
    /// itself.
    /// </summary>
    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (obj is AngleDifference)
      {
        AngleDifference angleDifference = (AngleDifference)obj;
        return this.diff == angleDifference.diff;
      }
      return false;
    }

    public AngleDifference(double value)
    {
      this.diff = value;
    }

    /// <summary>
    /// Converts through the normalising Angle constructor, so a difference of 3π/2 becomes the
    /// angle -π/2.
    /// </summary>
    public Angle Angle
    {
      get
      {
        return new Angle(this.diff);
      }
    }

    public double InRadians
    {
      get
      {
        return this.diff;
      }
    }

    public double InDegrees
    {
      get
      {
        // Example: a diff of π/2 gives 90.
        return this.diff * 180 / Math.PI;
      }
    }

    public override string ToString()
    {
      return PrintfModule.PrintFormatToStringThen<FSharpFunc<double, string>>(new PrintfFormat<FSharpFunc<double, string>, Unit, string, string, double>("%f rad")).Invoke(this.diff);
    }

    public static AngleDifference operator +(AngleDifference ang1, AngleDifference ang2)
    {
      return new AngleDifference(ang1.diff + ang2.diff);
    }

    public static AngleDifference operator -(AngleDifference ang1, AngleDifference ang2)
    {
      return new AngleDifference(ang1.diff - ang2.diff);
    }

    public static AngleDifference operator -(AngleDifference ang)
    {
      return new AngleDifference(-ang.diff);
    }

    public static AngleDifference operator *(AngleDifference ang, double scalar)
    {
      return new AngleDifference(ang.diff * scalar);
    }

    public static AngleDifference operator *(double scalar, AngleDifference ang)
    {
      return new AngleDifference(ang.diff * scalar);
    }

    public static AngleDifference operator /(AngleDifference ang, double scalar)
    {
      return new AngleDifference(ang.diff / scalar);
    }

    /// <summary>
    /// Follows the F# DivideByInt convention used by generic averaging. The int is widened to
    /// double first, so a divisor of 0 gives an infinity or NaN rather than an exception.
    /// </summary>
    public static AngleDifference DivideByInt(AngleDifference ang, int scalar)
    {
      double i = scalar;
      return new AngleDifference(ang.diff / i);
    }

    public static AngleDifference CreateFromDegrees(double deg)
    {
      return new AngleDifference((deg * Math.PI) / 180);
    }

    public static AngleDifference CreateFromGrad(double grad)
    {
      // A full turn is 400 grad, so 100 grad gives π/2.
      return new AngleDifference((grad * Math.PI) / 200);
    }

    public static AngleDifference CreateFromRadians(double rad)
    {
      return new AngleDifference(rad);
    }

    public static AngleDifference Zero
    {
      get
      {
        return new AngleDifference(0d);
      }
    }

    /// <summary>
    /// Referenced by the KnownType attribute so the DataContract serialiser can handle the runtime
    /// types of both AngleType cases. Each is obtained by building one value of that case and
    /// reading its type.
    /// </summary>
    public static Type[] GetKnownTypes()
    {
      return new Type[]
      {
        AngleType.NewAngleValue(1.0).GetType(),
        AngleType.TwoPi.GetType()
      };
    }

    public bool Equals(AngleDifference obj)
    {
      double i = this.diff;
      double j = obj.diff;
      if (i == j)
      {
        return true;
      }
      // i != i is true only for NaN, so two NaN diffs compare equal here, unlike in Equals(object,
      // IEqualityComparer).
      if (i != i)
      {
        return !(j == j);
      }
      return false;
    }

    public override bool Equals(object obj)
    {
      if (obj is AngleDifference)
      {
        return this.Equals((AngleDifference)obj);
      }
      return false;
    }
  }

  /// <summary>
  /// Angle on the circle. A value made from a double is stored wrapped into (-π, π]. The two-pi
  /// case reaches it only through the internal constructor, as TwoPi does, and each member below
  /// checks for that case before reading the value.
  /// </summary>
  [Serializable]
  [DataContract(IsReference = false)]
  [KnownType("GetKnownTypes")]
  public struct Angle : IEquatable<Angle>, IComparable, IStructuralEquatable, IComparable<Angle>, IStructuralComparable
  {
    [DataMember(Name = "Angle")]
    internal AngleType theta;

    public int CompareTo(Angle obj)
    {
      IComparer genericComparer = LanguagePrimitives.GenericComparer;
      AngleType theta = this.theta;
      AngleType angle = obj.theta;
      // Ordering is delegated to AngleType's structural comparison, using the F# generic comparer.
      return theta.CompareTo(angle, genericComparer);
    }

    public int CompareTo(object obj)
    {
      return CompareTo((Angle)obj);
    }

    public int CompareTo(object obj, IComparer comp)
    {
      Angle angle = (Angle)obj;
      AngleType theta = this.theta;
      AngleType angle2 = angle.theta;
      return theta.CompareTo(angle2, comp);
    }

    public int GetHashCode(IEqualityComparer comp)
    {
      int hash = 0;
      // With hash starting at 0, the result is the AngleType hash plus a fixed constant, matching
      // AngleDifference's scheme.
      hash = -1640531527 + (theta.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
      return hash;
    }

    public override int GetHashCode()
    {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(object obj, IEqualityComparer comp)
    {
      if (obj is Angle)
      {
        Angle angle = (Angle)obj;
        AngleType theta = this.theta;
        AngleType angle2 = angle.theta;
        return theta.Equals(angle2, comp);
      }
      return false;
    }

    /// <summary>
    /// Wraps any real into (-π, π]. First a = value minus a whole number of turns, giving [0, 2π).
    /// Values above π then move down one turn. Example: 4 → a = 4 → 4 - 2π ≈ -2.283. Example: -π →
    /// floor(-0.5) = -1 → a = π, which is kept. NaN or infinite input yields a NaN value.
    /// </summary>
    public Angle(double value)
    {
      double a = value - Math.Floor(value / Math.PI / 2) * Math.PI * 2;
      double theta;
      if (a > Math.PI)
      {
        theta = -2 * Math.PI + a;
      }
      else
      {
        theta = a;
      }
      this.theta = AngleType.NewAngleValue(theta);
    }

    /// <summary>
    /// Stores the AngleType as given, with no wrapping. This is how the two-pi case enters an
    /// Angle.
    /// </summary>
    internal Angle(AngleType ang)
    {
      this.theta = ang;
    }

    /// <summary>
    /// Unlike InRadians, the two-pi case maps to a full turn of 2π rather than 0.
    /// </summary>
    public AngleDifference AsDifference
    {
      get
      {
        AngleType angleType = this.theta;
        if (angleType is AngleType._TwoPi)
        {
          return new AngleDifference(2d * Math.PI);
        }
        AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
        return new AngleDifference(angleValue.item);
      }
    }

    public double InRadians
    {
      get
      {
        AngleType angleType = this.theta;
        if (angleType is AngleType._TwoPi)
        {
          return 0d;
        }
        return ((AngleType.AngleValue)angleType).item;
      }
    }

    /// <summary>
    /// Shifts negative stored values up one turn, giving [0, 2π]. Example: -π/2 → 3π/2. The two-pi
    /// case gives exactly 2π.
    /// </summary>
    public double InPositiveRadians
    {
      get
      {
        AngleType angleType = this.theta;
        if (angleType is AngleType._TwoPi)
        {
          return Math.PI * 2;
        }
        AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
        double d;
        if (angleValue.item < 0)
        {
          d = angleValue.item;
          return 2 * Math.PI + d;
        }
        d = angleValue.item;
        return d;
      }
    }

    public double InDegrees
    {
      get
      {
        return (this.InRadians * 180) / Math.PI;
      }
    }

    public double InDegrees360
    {
      get
      {
        // Example: a stored -π/2 gives 270, whereas InDegrees gives -90.
        return (this.InPositiveRadians * 180) / Math.PI;
      }
    }

    public override string ToString()
    {
      AngleType angleType = this.theta;
      // The two-pi case prints as 0, consistent with InRadians.
      if (angleType is AngleType._TwoPi)
      {
        return PrintfModule.PrintFormatToStringThen<FSharpFunc<double, string>>(new PrintfFormat<FSharpFunc<double, string>, Unit, string, string, double>("%f rad")).Invoke(0);
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      double radians = angleValue.item;
      return PrintfModule.PrintFormatToStringThen<FSharpFunc<double, string>>(new PrintfFormat<FSharpFunc<double, string>, Unit, string, string, double>("%f rad")).Invoke(radians);
    }


    // Overloaded operators
     public static Angle operator +(Angle ang, AngleDifference angDiff)
    {
      // Results pass through the wrapping constructor. Example: TwoPi + π/2 gives 5π/2, stored as
      // π/2.
      AngleType angleType = ang.theta;
      if (angleType is AngleType._TwoPi)
      {
        return new Angle(2 * Math.PI + angDiff.diff);
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      double radians = angleValue.item;
      return new Angle(radians + angDiff.diff);
    }

     public static Angle operator +(AngleDifference angDiff, Angle ang)
    {
      return ang + angDiff;
    }

     /// <summary>
     /// The two-pi case is returned unchanged. Other values are negated and re-wrapped, so π
     /// becomes -π, which the constructor wraps back to π.
     /// </summary>
     public static Angle operator -(Angle ang)
    {
      AngleType angleType = ang.theta;
      if (angleType is AngleType._TwoPi)
      {
        return ang;
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      double radians = angleValue.item;
      return new Angle(-(radians));
    }

     public static Angle operator -(Angle ang, AngleDifference angDiff)
    {
      AngleType angleType = ang.theta;
      if (angleType is AngleType._TwoPi)
      {
        // Example: TwoPi - π/2 gives 3π/2, which wraps to -π/2.
        return new Angle(2 * Math.PI - angDiff.diff);
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      double radians = angleValue.item;
      return new Angle(radians - angDiff.diff);
    }

    /// <summary>
    /// Exposed to F# as the ^-^ operator. It returns the raw difference of the stored radians with
    /// no wrapping, so the result can lie outside (-π, π]. Example: 3 ^-^ -3 = 6. The two-pi case
    /// counts as 2π here, so TwoPi ^-^ TwoPi is 0.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public static AngleDifference op_HatMinusHat(Angle ang1, Angle ang2)
    {
      AngleType angleType = ang1.theta;
      AngleType angleType2 = ang2.theta;
      if (!(angleType is AngleType._TwoPi))
      {
        AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
        if (angleType2 is AngleType._TwoPi)
        {
          return new AngleDifference(angleValue.item - (2 * Math.PI));
        }
        AngleType.AngleValue angleValue2 = (AngleType.AngleValue)angleType2;
        double ang2Radians = angleValue2.item;
        double ang1Radians = angleValue.item;
        return new AngleDifference(ang1Radians - ang2Radians);
      }
      else if (angleType2 is AngleType._TwoPi)
      {
        return new AngleDifference(0);
      }
      AngleType.AngleValue angleValue3 = (AngleType.AngleValue)angleType2;
      double radians = angleValue3.item;
      return new AngleDifference((2 * Math.PI) - radians);
    }

     /// <summary>
     /// The two-pi case is scaled as 2π, so TwoPi * 0.5 gives π, while an Angle made from 0 gives 0
     /// for any scalar.
     /// </summary>
     public static Angle operator *(Angle ang, double scalar)
    {
      AngleType angleType = ang.theta;
      if (angleType is AngleType._TwoPi)
      {
        return new Angle(2 * Math.PI * scalar);
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      double radians = angleValue.item;
      return new Angle(radians * scalar);
    }

     public static Angle operator *(double scalar, Angle ang)
    {
      return ang * scalar;
    }

    public static Angle TwoPi
    {
      get
      {
        return new Angle(AngleType.TwoPi);
      }
    }

    public static Angle Pi
    {
      get
      {
        return new Angle(Math.PI);
      }
    }

    public static Angle PiBy2
    {
      get
      {
        return new Angle(Math.PI / 2);
      }
    }

    public static Angle MinusPi
    {
      get
      {
        return new Angle(-Math.PI);
      }
    }

    public static Angle MinusPiBy2
    {
      get
      {
        return new Angle(-Math.PI / 2);
      }
    }

    public static Angle Zero
    {
      get
      {
        return new Angle(0d);
      }
    }

    // Trig functions
    public static double Sin(Angle ang)
    {
      AngleType angleType = ang.theta;
      if (angleType is AngleType._TwoPi)
      {
        // Evaluated at 2π rather than 0, so the result carries the floating rounding of 2π instead
        // of an exact zero. Cos and Tan below do the same.
        return Math.Sin(Math.PI * 2);
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      return Math.Sin(angleValue.item);
    }

    public static double Cos(Angle ang)
    {
      AngleType angleType = ang.theta;
      if (angleType is AngleType._TwoPi)
      {
        return Math.Cos(Math.PI * 2);
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      return Math.Cos(angleValue.item);
    }

    public static double Tan(Angle ang)
    {
      AngleType angleType = ang.theta;
      if (angleType is AngleType._TwoPi)
      {
        return Math.Tan(Math.PI * 2);
      }
      AngleType.AngleValue angleValue = (AngleType.AngleValue)angleType;
      return Math.Tan(angleValue.item);
    }

    public static Angle CreateFromDegrees(double deg)
    {
      return new Angle((deg * Math.PI) / 180);
    }

    public static Angle CreateFromGrad(double grad)
    {
      return new Angle((grad * Math.PI) / 200);
    }

    public static Angle CreateFromRadians(double rad)
    {
      return new Angle(rad);
    }

    public static implicit operator Angle(double ang)
    {
      return new Angle(ang);
    }

    /// <summary>
    /// Goes through InRadians, so the two-pi case converts to 0.
    /// </summary>
    public static implicit operator double(Angle ang)
    {
      Angle angle = ang;
      return angle.InRadians;
    }

    public static Type[] GetKnownTypes()
    {
      return new Type[]
      {
        AngleType.NewAngleValue(1.0).GetType(),
        AngleType.TwoPi.GetType()
      };
    }

     public bool Equals(Angle obj)
    {
      // Equality is AngleType's equality on the stored case and value.
      return this.theta.Equals(obj.theta);
    }

    public override bool Equals(object obj)
    {
      if (obj is Angle)
      {
        Angle angle = (Angle)obj;
        Angle angle2 = angle;
        return this.theta.Equals(angle2.theta);
      }
      return false;
    }
  }

  [Serializable]
  [DataContract(IsReference = false)]
  public sealed partial class Vector3d
  {
    /// <summary>
    /// The three components are serialised under the names X, Y and Z.
    /// </summary>
    [DataMember(Name = "X")]
    internal double XComponent;

    [DataMember(Name = "Y")]
    internal double YComponent;

    [DataMember(Name = "Z")]
    internal double ZComponent;

    internal static Vector3d xhat;

    internal static Vector3d yhat;

    internal static Vector3d zhat;

    internal static Vector3d zero;

    /// <summary>
    /// Stage counter checked by the unit-vector and Zero getters. Each getter requires a higher
    /// threshold (3 to 6), and a read before the counter reaches it calls FailStaticInit instead of
    /// returning the field.
    /// </summary>
    internal static int StaticInitLevel;

    public IEnumerable<double> Elements
    {
      get
      {
        // Copies the current components into a new array in X, Y, Z order and exposes it as a
        // sequence.
        return SeqModule.OfArray(new double[]
       {
        this.XComponent,
        this.YComponent,
        this.ZComponent
       });
      }
    }

    public double X
    {
      get
      {
        return this.XComponent;
      }
    }

    public double Y
    {
      get
      {
        return this.YComponent;
      }
    }

    public double Z
    {
      get
      {
        return this.ZComponent;
      }
    }

    public double SqMagnitude
    {
      get
      {
        return Math.Pow(this.XComponent, 2) + Math.Pow(this.YComponent, 2) + Math.Pow(this.ZComponent, 2);
      }
    }

    public double Magnitude
    {
      get
      {
        Vector3d vector3d = this;
        return Math.Sqrt(vector3d.SqMagnitude);
      }
    }

    public double Dot(Vector3d b)
    {
      return this.XComponent * b.XComponent + this.YComponent * b.YComponent + this.ZComponent * b.ZComponent;
    }

    public Vector3d Cross(Vector3d b)
    {
      // Right-handed cross product. Example: (1,0,0) × (0,1,0) = (0,0,1).
      return new Vector3d(this.YComponent * b.ZComponent - this.ZComponent * b.YComponent, this.ZComponent * b.XComponent - this.XComponent * b.ZComponent, this.XComponent * b.YComponent - this.YComponent * b.XComponent);
    }

    public Vector3d Normalised
    {
      get
      {
        Vector3d vector3d = this;
        // A zero vector gives magnitude 0, so every component becomes 0/0 = NaN.
        double magnitude = Math.Sqrt(vector3d.SqMagnitude);
        return new Vector3d(this.XComponent / magnitude, this.YComponent / magnitude, this.ZComponent / magnitude);
      }
    }

    public Angle AngleBetween(Vector3d b)
    {
      Vector3d vector3d = this;
      Vector3d cross = vector3d.Cross(b);
      // atan2 of |a×b| and a·b gives the unsigned angle in [0, π], which the constructor keeps
      // unchanged. Example: (1,0,0) and (0,1,0) give atan2(1, 0) = π/2. If either vector is zero,
      // atan2(0,0) gives 0.
      return new Angle(Math.Atan2(Math.Sqrt(cross.SqMagnitude), vector3d.Dot(b)));
    }

    /// <summary>
    /// Scales the unit vector of b by this . b-hat. Example: this = (1,0,0), b =
    /// (2,0,0) gives (1,0,0).
    /// </summary>
    public Vector3d Projection(Vector3d b)
    {
      Vector3d vector3d = this;
      // b is normalised twice, once for the scalar and once for the direction. A zero b yields NaN
      // components.
      double scalar = vector3d.Dot(b.Normalised);
      Vector3d unitB = b.Normalised;
      return scalar * unitB;
    }

    public Vector3d PerpendicularProjection(Vector3d b)
    {
      Vector3d vector3d = this;
      // Removes the part along b. Example: this = (1,1,0), b = (2,0,0) gives (1,1,0) - (1,0,0) =
      // (0,1,0).
      return this - vector3d.Projection(b);
    }

    public override bool Equals(object obj)
    {
      if (obj != null && obj is Vector3d)
      {
        Vector3d other = (Vector3d)obj;
        // Exact component-wise ==, so a vector with a NaN component is not equal to itself.
        return this.XComponent == other.XComponent && this.YComponent == other.YComponent && this.ZComponent == other.ZComponent;
      }
      return false;
    }

    public override int GetHashCode()
    {
      // The seed is folded with X, then Y, each step multiplied by 104729, and Z is added last.
      // Swapping components therefore usually changes the hash.
      int hash = -1917366821;
      double x = this.XComponent;
      hash = (hash + x.GetHashCode()) * 104729;
      
      double y = this.YComponent;
      hash = (hash + y.GetHashCode()) * 104729;
      
      double z = this.ZComponent;
      return hash + z.GetHashCode();
    }

    public override string ToString()
    {
      // Uses F# printf %f, which prints six decimals. Example: (1,2,3) prints as {1.000000,
      // 2.000000, 3.000000}.
      FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, FSharpFunc<double, string>>>, Unit, string, string, Tuple<double, double, double>>("{%f, %f, %f}"));
      return FSharpFunc<double, double>.InvokeFast<double, string>(format, this.XComponent, this.YComponent, this.ZComponent);
    }

    public static Vector3d operator +(Vector3d vec1, Vector3d vec2)
    {
      return new Vector3d(vec1.XComponent + vec2.XComponent, vec1.YComponent + vec2.YComponent, vec1.ZComponent + vec2.ZComponent);
    }

    public static Vector3d operator -(Vector3d vec1, Vector3d vec2)
    {
      return new Vector3d(vec1.XComponent - vec2.XComponent, vec1.YComponent - vec2.YComponent, vec1.ZComponent - vec2.ZComponent);
    }

    public static Vector3d operator -(Vector3d vec1)
    {
      return new Vector3d(-vec1.XComponent, -vec1.YComponent, -vec1.ZComponent);
    }

    public static Vector3d operator *(Vector3d vec, double flt)
    {
      return new Vector3d(vec.XComponent * flt, vec.YComponent * flt, vec.ZComponent * flt);
    }

    public static Vector3d operator *(double flt, Vector3d vec)
    {
      return vec * flt;
    }

    public static Vector3d operator /(Vector3d vec, double flt)
    {
      // Multiplies by the reciprocal. A divisor of 0 gives infinite components, or NaN where a
      // component is 0.
      double i = 1/flt;
      return vec * i;
    }

    /// <summary>
    /// Follows the F# DivideByInt convention for generic averaging, widening the int before taking
    /// its reciprocal.
    /// </summary>
    public static Vector3d DivideByInt(Vector3d vec, int value)
    {
      double i = value;
      double j = 1 / i;
      return vec * j;
    }

    public static double Dot(Vector3d vec1, Vector3d vec2)
    {
      return vec1.Dot(vec2);
    }

    public static Vector3d Cross(Vector3d vec1, Vector3d vec2)
    {
      return vec1.Cross(vec2);
    }

    
    public static Vector3d Xhat
    {
      get
      {
        // Each of these getters returns a shared static instance rather than building a new
        // vector, and fails through FailStaticInit if read too early.
        if (StaticInitLevel < 3)
        {
          LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return xhat;
      }
    }

    public static Vector3d Yhat
    {
      get
      {
        if (StaticInitLevel < 4)
        {
          LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return yhat;
      }
    }

    public static Vector3d Zhat
    {
      get
      {
        if (StaticInitLevel < 5)
        {
          LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return zhat;
      }
    }

    public static Vector3d Zero
    {
      get
      {
        if (StaticInitLevel < 6)
        {
          LanguagePrimitives.IntrinsicFunctions.FailStaticInit();
        }
        return zero;
      }
    }
  }

  [Serializable]
  [DataContract(IsReference = false)]
  public sealed partial class Vector2d
  {
    [DataMember(Name = "X")]
    internal double xComponent;

    [DataMember(Name = "Y")]
    internal double yComponent;

    public IEnumerable<double> Elements
    {
      get
      {
        return SeqModule.OfArray(new double[]
       {
        this.xComponent,
        this.yComponent
       });
      }
    }

    public double X
    {
      get
      {
        return this.xComponent;
      }
    }

    public double Y
    {
      get
      {
        return this.yComponent;
      }
    }

    /// <summary>
    /// Rotates a quarter turn anticlockwise, (x, y) → (-y, x). Example: (1,0) → (0,1).
    /// </summary>
    public Vector2d Perp
    {
      get
      {
        double x = this.xComponent;
        return new Vector2d(-this.yComponent, x);
      }
    }

    public double SqMagnitude
    {
      get
      {
        return this.xComponent * this.xComponent + this.yComponent * this.yComponent;
      }
    }

    public double Magnitude
    {
      get
      {
        Vector2d vector2d = this;
        return Math.Sqrt(vector2d.SqMagnitude);
      }
    }

    public double Dot(Vector2d b)
    {
      return this.xComponent * b.xComponent + this.yComponent * b.yComponent;
    }

    public Vector2d Normalised
    {
      get
      {
        Vector2d vector2d = this;
        // The magnitude is computed once per component. A zero vector gives NaN components.
        return new Vector2d(this.xComponent / Math.Sqrt(vector2d.SqMagnitude), this.yComponent / Math.Sqrt(vector2d.SqMagnitude));
      }
    }

    public Angle AngleBetween(Vector2d other)
    {
      // Signed angle measured from this to other, wrapped by the Angle constructor into (-π, π].
      // Example: this = (1,0), other = (0,1) gives π/2, and swapping them gives -π/2. If the
      // bearings are 3 and -3, the raw -6 wraps to about 0.283.
      return new Angle(Math.Atan2(other.yComponent, other.xComponent) - Math.Atan2(this.yComponent, this.xComponent));
    }

    public override bool Equals(object obj)
    {
      if (obj != null && obj is Vector2d)
      {
        Vector2d other = (Vector2d)obj;
        return this.xComponent == other.xComponent && this.yComponent == other.yComponent;
      }
      return false;
    }

    public override int GetHashCode()
    {
      // Same seed-and-multiply scheme as Vector3d, folding X and then adding Y.
      int hash = -1917366821;
      double x = this.xComponent;
      hash = (hash + x.GetHashCode()) * 104729;
      double y = this.yComponent;
      return hash + y.GetHashCode();
    }

    public override string ToString()
    {
      FSharpFunc<double, FSharpFunc<double, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<double, FSharpFunc<double, string>>>(new PrintfFormat<FSharpFunc<double, FSharpFunc<double, string>>, Unit, string, string, Tuple<double, double>>("{%f, %f}"));
      return FSharpFunc<double, double>.InvokeFast<string>(format, this.xComponent, this.yComponent);
    }

    public static Vector2d operator +(Vector2d vec1, Vector2d vec2)
    {
      return new Vector2d(vec1.xComponent + vec2.xComponent, vec1.yComponent + vec2.yComponent);
    }

    public static Vector2d operator -(Vector2d vec1, Vector2d vec2)
    {
      return new Vector2d(vec1.xComponent - vec2.xComponent, vec1.yComponent - vec2.yComponent);
    }

     public static Vector2d operator -(Vector2d vec1)
    {
      return new Vector2d(-vec1.xComponent, -vec1.yComponent);
    }

    public static Vector2d operator *(Vector2d vec, double flt)
    {
      return new Vector2d(vec.xComponent * flt, vec.yComponent * flt);
    }

    public static Vector2d operator *(double flt, Vector2d vec)
    {
      return vec * flt;
    }

    /// <summary>
    /// Multiplies by 1/flt. A divisor of 0 gives infinities, or NaN for zero components.
    /// </summary>
    public static Vector2d operator /(Vector2d vec, double flt)
    {
      double i = 1 / flt;
      return vec * i;
    }

    public static Vector2d DivideByInt(Vector2d vec, int value)
    {
      double i = value;
      double j = 1 / i;
      return vec * j;
    }

    public static double Dot(Vector2d vec1, Vector2d vec2)
    {
      return vec1.Dot(vec2);
    }

    /// <summary>
    /// Unlike the Vector3d statics, these getters build a new vector on each call and need no
    /// initialisation check.
    /// </summary>
    public static Vector2d Xhat
    {
      get
      {
        return new Vector2d(1, 0);
      }
    }

    public static Vector2d Yhat
    {
      get
      {
        return new Vector2d(0, 1);
      }
    }

    public static Vector2d Zero
    {
      get
      {
        return new Vector2d(0, 0);
      }
    }
  }
}
