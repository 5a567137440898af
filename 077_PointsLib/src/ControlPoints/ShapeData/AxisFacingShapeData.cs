/*
 * Holds a rotation about the facing direction as a serialized double and exposes it as an Angle
 * through explicit casts. The setter compares raw doubles and raises a change notification only
 * when the stored value actually changes.
 */
using System.Runtime.Serialization;

using MathsLib;

namespace PointsLib.ControlPoints.ShapeData
{
    [DataContract]
    public abstract class AxisFacingShapeData : FacingShapeData
    {
        [DataMember(Name = "RotationAboutFacing")]
        private double _rotation_about_facing;

        public virtual MathsLib.Angle RotationAboutFacing
        {
            get
            {
                return (MathsLib.Angle)_rotation_about_facing;
            }
            set
            {
                if ((double)value != _rotation_about_facing)
                {
                    _rotation_about_facing = (double)value;
                    notifyPropertyChanged(nameof(RotationAboutFacing));
                }
            }
        }
    }
}
