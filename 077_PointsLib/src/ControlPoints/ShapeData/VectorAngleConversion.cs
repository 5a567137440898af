/*
 * Converts between a target's facing angles and direction vectors, relative to the scanner's
 * direction flattened onto the XY plane. GetFacingVector turns that flattened direction about Z by
 * the horizontal angle, then tilts it about a horizontal perpendicular by the vertical angle.
 * GetAxisVector applies the same turns to Z and then rolls the result about the facing by the
 * rotation angle. The Get…Angle methods work in the other direction, and two of them throw
 * TargetException when facing × Z has a squared magnitude of at most 0.0001.
 */
using System;
using MathsLib;
using PointsLib.Targets;
using Utilities;

namespace PointsLib.ControlPoints.ShapeData
{
  [ApplicationDevelopmentAttribute("Angle coordinate signulaties", "Angle conversion methods fail in certain sitution (like when the target falls over).  thi newed to throw exception or handle the situation.")]
  public static class VectorAngleConversion
  {
    public static Vector3d GetFacingVector(FacingShapeData shape_data, Vector3d direction_of_scanner)
    {
      // The scanner's height component is dropped first, so only its bearing in the XY plane
      // affects the result.
      Vector3d direction_horiznatal = projectIntoXYPlane(direction_of_scanner).RotateAboutAxisByAngle(Vector3d.Zhat, shape_data.HorizontalFacingAngle);
      // The cross product with Z is horizontal and perpendicular to the flattened direction, so
      // turning about it tilts the direction up or down.
      Vector3d axis = direction_horiznatal.Cross(Vector3d.Zhat);
      Vector3d direction = direction_horiznatal.RotateAboutAxisByAngle(axis, shape_data.VetricalFacingAngle);

      // assumes target is upright...
      return direction;
    }

    public static Vector3d GetAxisVector(AxisFacingShapeData shape_data, Vector3d direction_of_scanner)
    {
      Vector3d direction_horiznatal = projectIntoXYPlane(direction_of_scanner).RotateAboutAxisByAngle(Vector3d.Zhat, shape_data.HorizontalFacingAngle);
      Vector3d axis = direction_horiznatal.Cross(Vector3d.Zhat);
      Vector3d direction = direction_horiznatal.RotateAboutAxisByAngle(axis, shape_data.VetricalFacingAngle);
      // Z is tilted by the same vertical angle about the same axis, so it stays perpendicular to
      // the facing. It is then rolled about the facing by RotationAboutFacing.
      Vector3d rotation_axis = Vector3d.Zhat.RotateAboutAxisByAngle(axis, shape_data.VetricalFacingAngle).RotateAboutAxisByAngle(direction, shape_data.RotationAboutFacing);

      return rotation_axis;
    }

    public static Angle GetVerticalFacingAngle(Vector3d facing, Vector3d direction_of_scanner)
    {
      // assumes target is upright...
      Angle vertical_angle_of_scanner = projectIntoXYPlane(direction_of_scanner).Normalised.AngleBetween(direction_of_scanner);
      // The elevation is the angle between the facing and its own normalised XY projection.
      Angle vertical_angle_of_target_relative_to_facing_direction = projectIntoXYPlane(facing).Normalised.AngleBetween(facing);
      // The facing vector's elevation, measured from its own XY projection; the scanner's elevation
      // is not used, matching GetFacingVector.
      Angle vertical_angle_of_target_relative_to_up_direction = vertical_angle_of_target_relative_to_facing_direction;
      return vertical_angle_of_target_relative_to_up_direction;
    }

    public static Angle GetHorizontalFacingAngle(Vector3d facing, Vector3d direction_of_scanner)
    {
      // assumes target is upright...
      if (facing.Cross(Vector3d.Zhat).SqMagnitude <= 0.0001) throw new TargetException("target facing perpendicular to xy plane.  Method cannot return horizontal facing");
      // Example: a scanner along +X and a facing along +Y give the angle between (1,0,0) and
      // (0,1,0), which is 90°.
      return projectIntoXYPlane(direction_of_scanner).Normalised.AngleBetween(projectIntoXYPlane(facing).Normalised);
    }

    public static Angle GetRotationAboutFacingAngle(Vector3d facing, Vector3d axis, Vector3d direction_of_scanner)
    {
      if (facing.Cross(Vector3d.Zhat).SqMagnitude > 0.0001)
      {
        Angle vertical_angle_of_target_relative_to_up_direction_flat = projectIntoXYPlane(facing).Normalised.AngleBetween(facing);

        Vector3d facing_horizontal = facing.Cross(Vector3d.Zhat);
        // Z is turned about the facing's horizontal perpendicular by the facing's elevation to
        // give a reference up direction. The result is this reference's angle to the given axis.
        Vector3d facing_flat = Vector3d.Zhat.RotateAboutAxisByAngle(facing_horizontal, vertical_angle_of_target_relative_to_up_direction_flat);
        Angle bank_no_sign = facing_flat.AngleBetween(axis);
        return bank_no_sign;
      }
      else
      {
        // The same threshold as in GetHorizontalFacingAngle applies, so a facing close to vertical
        // cannot give a roll.
        throw new TargetException("target toppelled over");
      }
    }

    private static Vector3d projectIntoXYPlane(Vector3d vec)
    {
      // Only Z is dropped; the result is not normalised, so callers normalise it where they need
      // to.
      return new Vector3d(vec.X, vec.Y, 0);
    }
  }
}
