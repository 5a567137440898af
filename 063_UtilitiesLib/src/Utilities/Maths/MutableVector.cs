/*
 * Holds X, Y and Z as settable doubles and converts to and from a Vector3d. Each read of Vector
 * builds a new Vector3d from the current fields.
 */
using System;
using MathsLib;

namespace Utilities.Maths
{
  public class MutableVector
  {
    private double m_X;
    private double m_Y;
    private double m_Z;

    public double X { get { return m_X; } set { m_X = value; } }

    public double Y { get { return m_Y; } set { m_Y = value; } }

    public double Z { get { return m_Z; } set { m_Z = value; } }

    public Vector3d Vector { get { return new Vector3d(X, Y, Z); } set { X = value.X; Y = value.Y; Z = value.Z; } }

    public MutableVector(Vector3d vec)
    {
      if (vec == null)
      {
        throw new ArgumentNullException("vec");
      }

      X = vec.X;
      Y = vec.Y;
      Z = vec.Z;
    }
  }
}
