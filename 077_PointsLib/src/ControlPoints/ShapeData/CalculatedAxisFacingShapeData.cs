/*
 * Records the two facing angles and the rotation about the facing, each with a flag saying whether
 * it has been computed. Each overridden getter throws InvalidOperationException until its setter
 * has run. Each setter writes through to the base storage and then raises its flag. updateAngles
 * derives the angles from vectors via VectorAngleConversion, and DeepClone copies both the stored
 * values and the flags.
 */
using MathsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.ControlPoints.ShapeData
{
    [DataContract]
    public class CalculatedAxisFacingShapeData : AxisFacingShapeData, ICalculatedShapeData
    {
        /// <summary>
        /// Serialized with the values, so a deserialized instance still knows which angles were
        /// computed; the private setter lets only this class change it.
        /// </summary>
        [DataMember(Name = "IsRotationAboutFacingCalculated")]
        public bool IsRotationAboutFacingCalculated
        {
            get;
            private set;
        }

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

        public override MathsLib.Angle RotationAboutFacing
        {
            get
            {
                if(!IsRotationAboutFacingCalculated)
                {
                    throw new InvalidOperationException("Vaule not calculated");
                }

                return base.RotationAboutFacing;
            }
            set
            {
                // Writing through base keeps the change notification of AxisFacingShapeData. The
                // flag is raised afterwards, so it becomes true even when the value equals the
                // stored one and no notification is sent.
                base.RotationAboutFacing = value;
                IsRotationAboutFacingCalculated = true;
            }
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


        /// <summary>
        /// The flags start false, so every getter throws until a value is assigned.
        /// </summary>
        public CalculatedAxisFacingShapeData()
        {
            IsRotationAboutFacingCalculated = false;
            IsHorizontalFacingAngleCalculated = false;
            IsVetricalFacingAngleCalculated = false;
        }

        public void updateAngles(Vector3d facing, Vector3d axis, Vector3d direction_of_scanner)
        {
            if(facing == null)
            {
                throw new ArgumentNullException("facing");
            }

            if (direction_of_scanner == null)
            {
                throw new ArgumentNullException("direction_of_scanner");
            }

            // Both facing angles are recomputed on every call, and the overridden setters mark
            // them calculated.
            HorizontalFacingAngle = VectorAngleConversion.GetHorizontalFacingAngle(facing, direction_of_scanner);

            VetricalFacingAngle = VectorAngleConversion.GetVerticalFacingAngle(facing, direction_of_scanner);

            // The rotation is refreshed only once it has been set before, for example by a direct
            // assignment or a clone. Otherwise it stays uncalculated, and axis may be null without
            // an exception.
            if(IsRotationAboutFacingCalculated)
            {
                if(axis == null)
                {
                    throw new ArgumentNullException("axis");
                }

                RotationAboutFacing = VectorAngleConversion.GetRotationAboutFacingAngle(facing, axis, direction_of_scanner);
            }
        }

        public ICalculatedShapeData DeepClone()
        {
            // The stored angles are copied first and the calculated flags afterwards, so the clone
            // keeps the same flags as this object.
            return new CalculatedAxisFacingShapeData()
            {
                HorizontalFacingAngle = base.HorizontalFacingAngle,
                VetricalFacingAngle = base.VetricalFacingAngle,
                RotationAboutFacing = base.RotationAboutFacing,
                IsHorizontalFacingAngleCalculated = IsHorizontalFacingAngleCalculated,
                IsRotationAboutFacingCalculated = IsRotationAboutFacingCalculated,
                IsVetricalFacingAngleCalculated = IsVetricalFacingAngleCalculated
            };
        }
    }
}
