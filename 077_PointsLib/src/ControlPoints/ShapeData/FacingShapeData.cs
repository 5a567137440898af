/*
 * Holds a target's vertical and horizontal facing angles for serialization, and raises change
 * notifications through ShapeDataBase when either one changes. The angles are stored as doubles in
 * radians and exposed as Angle, so the getters and setters depend on conversions between the two
 * types.
 */
using MathsLib;
using System.Runtime.Serialization;
using Utilities;

namespace PointsLib.ControlPoints.ShapeData
{
  [DataContract]
  public abstract class FacingShapeData : ShapeDataBase
  {
    /// <summary>
    /// The serialized name keeps this spelling, and changing it would no longer match data written
    /// under it.
    /// </summary>
    [DataMember(Name = "VetricalFacingAngle")]
    private double _vertical_facing_angle;            // in radians

    [DataMember(Name = "HorizontalFacingAngle")]
    private double _horizontal_facing_angle;          // in radians

    public virtual MathsLib.Angle VetricalFacingAngle
    {
      get { return _vertical_facing_angle; }
      set 
      {
        // Assigning the value already stored does nothing and raises no notification.
        if(value != _vertical_facing_angle)
        {
          _vertical_facing_angle = value;
          notifyPropertyChanged("VetricalFacingAngle");
        }
      }
    }

    public virtual MathsLib.Angle HorizontalFacingAngle
    {
      get { return _horizontal_facing_angle; }
      set
      { 
        if(value != _horizontal_facing_angle)
        {
          _horizontal_facing_angle = value;
          notifyPropertyChanged("HorizontalFacingAngle");
        }
      }
    }
  }
}
