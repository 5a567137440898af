/*
 * Describes a square target by one side length together with serialized processing commands, and
 * creates a SquareTarget with calculated axis-facing shape data. It follows the rectangle shape
 * data: the length must be positive when changed, the default scan size comes from the half
 * diagonal over four diagonal directions turned by the rotation about the facing axis, and
 * DeepClone copies the length, the angles and cloned commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MathsLib;
using PointsLib.Targets.ProcessTargetCommands;
using PointsLib.ControlPoints.TimeAssociation;
using PointsLib.Targets;
using PointsLib.Localisation;
using PointsLib.Localisation.Expressions;

namespace PointsLib.ControlPoints.ShapeData
{
  [DataContract]
  public class SquareShapeData : AxisFacingShapeData, ITargetShapeData
  {
    [DataMember(Name = "Length")]
    private double _length;

    [DataMember(Name = "ProcessingCommands")]
    private List<IProcessTargetCommand> _processing_commands = new List<IProcessTargetCommand>();

    /// <summary>
    /// Returns the live list, so changes made through it affect this instance.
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
      // Removes the first matching entry only; nothing happens if the command is absent.
      _processing_commands.Remove(command);
    }

    public double Length
    {
      get { return _length; }
      set 
      {
        // An unchanged value, including zero on a new instance, skips both the check and the
        // notification.
        if (value != _length)
        {
          if (value <= 0) throw new ArgumentOutOfRangeException("value", locals.LENGTH_MUST_BE_GREATER_THAN_ZERO);
          _length = value;
          notifyPropertyChanged("Length");
        }
      }
    }

    public Target CreateTarget(IControlPointTimeAssociation time_assoc)
    {
      // A null time association is rejected here, before any target is built.
      if (time_assoc == null) throw new ArgumentNullException("time_assoc");
      return new SquareTarget(time_assoc);
    }

    public ICalculatedShapeData CreateCalculatedShapeData()
    {
      return new CalculatedAxisFacingShapeData();
    }

    #region this code determines the ScanAreaLength and Width

    static readonly List<Angle> test_angles = new List<Angle>() 
      { 
      Angle.CreateFromDegrees(45), 
      Angle.CreateFromDegrees(135), 
      Angle.CreateFromDegrees(-45), 
      Angle.CreateFromDegrees(-135) 
      };

    public double DefaultScanWidth
    {
      get
      {
        // Example: side 2 gives a half diagonal of √2 ≈ 1.414; with no rotation, 4 × 1.414 × 0.707
        // = 4, twice the side.
        return 2 * 2 * halfDiagonal() * test_angles.Max(ag => Math.Sin(ag + RotationAboutFacing));
      }
    }

    public double DefaultScanHeight
    {
      get
      {
        // At a 45° rotation the largest cosine is 1, so a side of 2 gives 4 × 1.414 ≈ 5.66.
        return 2 * 2 * halfDiagonal() * test_angles.Max(ag => Math.Cos(ag + RotationAboutFacing));
      }
    }

    private double halfDiagonal()
    {
      // While the length is still at its default zero, both scan sizes throw here.
      if (Length <= 0) throw new InvalidOperationException(locals.LENGTH_MUST_BE_GREATER_THAN_ZERO);
      // Half the diagonal: √(Length × Length / 2).
      return Math.Sqrt((double)Length * Length / 2);
    }

    #endregion this code determines the ScanAreaLength and Width

    public ITargetShapeData DeepClone()
    {
      // _length is assigned to the field directly, so the positivity check and the notification
      // are skipped. The angles go through their setters.
      return new SquareShapeData()
      {
        _length = this._length,
        _processing_commands = this._processing_commands.Select(pc => pc.DeepClone()).ToList(),
        HorizontalFacingAngle = this.HorizontalFacingAngle,
        VetricalFacingAngle = this.VetricalFacingAngle,
        RotationAboutFacing = this.RotationAboutFacing
      };
    }
  }
}
