/*
 * Stores the horizontal and vertical facing angles, each with a flag recording whether it has been
 * computed, for shapes that have no rotation about their facing. Getters throw
 * InvalidOperationException while their flag is false, and setters write the base value first and
 * then raise the flag. updateAngles fills both angles from a facing vector and the scanner
 * direction.
 */
using System;
using System.Runtime.Serialization;

using MathsLib;

namespace PointsLib.ControlPoints.ShapeData
{
    [DataContract]
    public class CalculatedFacingShapeData : FacingShapeData, ICalculatedShapeData
    {
        [DataMember(Name = "IsHorizontalFacingAngleCalculated")]
        public bool IsHorizontalFacingAngleCalculated
        {
            get;
            private set;
        }

        [DataMember(Name = "IsVetricalFacingAngleCalculated")]
        public bool IsVetricalFacingAngleCalculated
        {
            get;
            private set;
        }

        public override Angle HorizontalFacingAngle
        {
            get
            {
                if (!IsHorizontalFacingAngleCalculated)
                {
                    throw new InvalidOperationException("Vaule not calculated");
                }

                return base.HorizontalFacingAngle;
            }
            set
            {
                // The flag is raised even if the base setter ignores an unchanged value, so
                // assigning the stored angle still counts as calculated.
                base.HorizontalFacingAngle = value;
                IsHorizontalFacingAngleCalculated = true;
            }
        }

        public override Angle VetricalFacingAngle
        {
            get
            {
                if (!IsVetricalFacingAngleCalculated)
                {
                    throw new InvalidOperationException("Vaule not calculated");
                }

                return base.VetricalFacingAngle;
            }
            set
            {
                base.VetricalFacingAngle = value;
                IsVetricalFacingAngleCalculated = true;
            }
        }

        public CalculatedFacingShapeData()
        {
            IsHorizontalFacingAngleCalculated = false;
            IsVetricalFacingAngleCalculated = false;
        }

        /// <summary>
        /// Both vectors are checked for null before either angle is written, so a failed call
        /// leaves the previous angles and flags untouched.
        /// </summary>
        public void updateAngles(Vector3d facing, Vector3d direction_of_scanner)
        {
            if (facing == null)
            {
                throw new ArgumentNullException("facing");
            }

            if (direction_of_scanner == null)
            {
                throw new ArgumentNullException("direction_of_scanner");
            }

            HorizontalFacingAngle = VectorAngleConversion.GetHorizontalFacingAngle(facing, direction_of_scanner);

            VetricalFacingAngle = VectorAngleConversion.GetVerticalFacingAngle(facing, direction_of_scanner);
        }

        /// <summary>
        /// In the initializer the angle assignments raise both flags, and then the flag assignments
        /// put back this instance's flags, so an uncalculated angle stays uncalculated in the
        /// clone.
        /// </summary>
        public ICalculatedShapeData DeepClone()
        {
            // The stored angles are read directly, so a fresh instance can be cloned with its flags.
            return new CalculatedFacingShapeData()
            {
                HorizontalFacingAngle = base.HorizontalFacingAngle,
                VetricalFacingAngle = base.VetricalFacingAngle,
                IsHorizontalFacingAngleCalculated = IsHorizontalFacingAngleCalculated,
                IsVetricalFacingAngleCalculated = IsVetricalFacingAngleCalculated
            };
        }
    }
}
