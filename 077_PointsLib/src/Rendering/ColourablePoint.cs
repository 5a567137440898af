/*
 * Wraps any 3D coordinate and adds red, green, blue and alpha bytes. Every position member (X, Y,
 * Z, R, Theta, Phi, AsVector3d) is passed straight to the wrapped point, so the colour is carried
 * separately from the geometry. The point-only constructor leaves every channel at 0, alpha
 * included, and the RGB constructor sets alpha to 255. As a [Serializable] type, it can be
 * binary-serialised only if the wrapped T is serialisable too.
 */
using System;
using MathsLib;
using PointsLib.Navigation;

namespace PointsLib.Rendering
{
   [Serializable]
   public class ColourablePoint<T> : IColourable3DPoint, I3DCoordinate, IGeoCoordinate where T : I3DCoordinate
   {
      byte _red;
      byte _green;
      byte _blue;
      byte _alpha;
      /// <summary>
      /// Set only by the constructors and exposed read-only through Point.
      /// </summary>
      T _point;


      public double X
      {
         get { return _point.X; }
      }

      public double Y
      {
         get { return _point.Y; }
      }

      public double Z
      {
         get { return _point.Z; }
      }

      public double R
      {
         get { return _point.R; }
      }

      public Angle Theta
      {
         get { return _point.Theta; }
      }

      public Angle Phi
      {
         get { return _point.Phi; }
      }

      public T Point
      {
         get { return _point; }
      }


      public byte Red
      {
         get
         {
            return _red;
         }
         set
         {
            _red = value;
         }
      }

      public byte Green
      {
         get
         {
            return _green;
         }
         set
         {
            _green = value;
         }
      }

      public byte Blue
      {
         get
         {
            return _blue;
         }
         set
         {
            _blue = value;
         }
      }

      public byte Alpha
      {
         get { return _alpha; }
         set { _alpha = value; }
      }


      /// <summary>
      /// All four channels stay at the byte default of 0, which is fully transparent black.
      /// </summary>
      public ColourablePoint(T point)
      {
         _point = point;
      }

      public ColourablePoint(T point, byte r, byte g, byte b)
          : this(point, r, g, b, 255)
      { }

      public ColourablePoint(T point, byte r, byte g, byte b, byte a)
      {
         _point = point;
         this.Red = r;
         this.Green = g;
         this.Blue = b;
         this.Alpha = a;
      }

      public Vector3d AsVector3d()
      {
         return _point.AsVector3d();
      }


      /// <summary>
      /// The result comes from the wrapped point, so the colour is not carried over to the moved
      /// coordinate.
      /// </summary>
      public I3DCoordinate AddVector(MathsLib.Vector3d b)
      {
         return this.Point.AddVector(b);
      }
   }
}
