/*
 * Describes a rectangular target by its length and width together with a serialized list of
 * processing commands, and creates a RectangularTarget and its calculated axis-facing shape data.
 * Each dimension must be positive when it is changed, and each change raises a notification. The
 * default scan width and height come from the half diagonal and four directions at ±45° and ±135°,
 * turned by the rotation about the facing axis. DeepClone copies the dimensions, the angles and
 * clones of the commands into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathsLib;
using System.Runtime.Serialization;
using PointsLib.Targets.ProcessTargetCommands;
using PointsLib.ControlPoints.TimeAssociation;
using PointsLib.Targets;
using PointsLib.Localisation;
using PointsLib.Localisation.Expressions;

namespace PointsLib.ControlPoints.ShapeData
{
  [DataContract]
  public class RectangleShapeData : AxisFacingShapeData, ITargetShapeData
  {
    [DataMember(Name = "Length")]
    private double _length;

    [DataMember(Name = "Width")]
    private double _width;

    [DataMember(Name = "ProcessingCommands")]
    private List<IProcessTargetCommand> _processing_commands = new List<IProcessTargetCommand>();

    /// <summary>
    /// Returns the live list, so callers can also change it directly.
    /// </summary>
    public List<IProcessTargetCommand> ProcessingCommands
    {
      get { return _processing_commands; }
    }

    public void AddProcessingCommand(IProcessTargetCommand command)
    {
      _processing_commands.Add(command);
    }

    public void RemoveProcessingCommand(IProcessTargetCommand command)
    {
      // Removes only the first matching entry; a command that is not in the list is ignored.
      _processing_commands.Remove(command);
    }

    public double Length
    {
      get { return _length; }
      set 
      {
        if (value != _length)
        {
          // The check sits inside the change test, so assigning the current value, even zero on a
          // new instance, neither throws nor notifies.
          if (value <= 0) throw new ArgumentOutOfRangeException("value", locals.LENGTH_MUST_BE_GREATER_THAN_ZERO);
          _length = value;
          notifyPropertyChanged("Length");
        }
      }
    }

    public double Width
    {
      get { return _width; }
      set 
      {
        if(value != _width)
        {
          // Same order as Length: an unchanged value skips the positivity check.
          if (value <= 0) throw new ArgumentOutOfRangeException("value", locals.WIDTH_MUST_BE_GREATER_THAN_ZERO);
          _width = value;
          notifyPropertyChanged("Width");
        }
      }
    }

    public Target CreateTarget(IControlPointTimeAssociation time_assoc)
    {
      return new RectangularTarget(time_assoc);
    }

    public ICalculatedShapeData CreateCalculatedShapeData()
    {
      return new CalculatedAxisFacingShapeData();
    }

    # region this code determines the ScanAreaLength and Width

    /// <summary>
    /// Four directions 90° apart and 45° off the axes. After rotation, the largest sine or cosine
    /// among them ranges from about 0.707 with no rotation to 1 at a 45° rotation.
    /// </summary>
    static readonly List<Angle> test_angles = new List<Angle>() 
      { 
      Angle.CreateFromDegrees(45), 
      Angle.CreateFromDegrees(135), 
      Angle.CreateFromDegrees(-45), 
      Angle.CreateFromDegrees(-135) 
      };

    /// <summary>
    /// Example: Length 4 and Width 1 give halfDiagonal √4.25 ≈ 2.06. With no rotation the largest sine is sin
    /// 45° ≈ 0.707, so the width is 4 × 2.06 × 0.707 ≈ 5.83.
    /// </summary>
    public double DefaultScanWidth
    { 
      get 
      {
        // With the same 4 by 1 rectangle and RotationAboutFacing of 45°, the largest sine is sin
        // 90° = 1, so the width is 4 × 2.06 ≈ 8.25.
        return 2 * 2 * halfDiagonal() * test_angles.Max(ag => Math.Sin(ag + RotationAboutFacing));
      }
    }

    public double DefaultScanHeight
    { 
      get 
      {
        // Same as the width but with cosine; with no rotation the largest cosine is also about
        // 0.707, so the 4 by 1 example gives a height of about 5.83.
        return 2 * 2 * halfDiagonal() * test_angles.Max(ag => Math.Cos(ag + RotationAboutFacing));
      }
    }

    private double halfDiagonal() 
    {
      // A new instance has both dimensions at zero, so the scan sizes throw until both are set.
      if (Width <= 0) throw new InvalidOperationException(locals.WIDTH_MUST_BE_GREATER_THAN_ZERO);
      if (Length <= 0) throw new InvalidOperationException(locals.LENGTH_MUST_BE_GREATER_THAN_ZERO);
      // Evaluated left to right as L/2 × L / 2, which equals (L/2)², so the result is √((L/2)² +
      // (W/2)²).
      return Math.Sqrt((double)Length / 2 * (double)Length / 2 + (double)Width / 2 * (double)Width / 2);
    }

    # endregion this code determines the ScanAreaLength and Width

    public ITargetShapeData DeepClone()
    {
      // Length and Width go through their setters; a zero matches the new instance's default and
      // is skipped rather than rejected. Each command is copied with its own DeepClone rather than
      // shared.
      return new RectangleShapeData()
      {
        Length = this._length,
        Width = this._width,
        _processing_commands = this._processing_commands.Select(pc => pc.DeepClone()).ToList(),
        HorizontalFacingAngle = this.HorizontalFacingAngle,
        VetricalFacingAngle = this.VetricalFacingAngle,
        RotationAboutFacing = this.RotationAboutFacing
      };
    }
  }
}
