/*
 * Describes a cylindrical target by radius, height, facing angles and rotation about its facing,
 * with its own list of processing commands. It creates the matching CylinderTarget and calculated
 * data that also tracks the rotation. The default scan window comes from the half-diagonal of the
 * radius-by-half-height profile and four fixed test angles shifted by the rotation, so the window
 * changes as the cylinder turns.
 */
using MathsLib;
using PointsLib.ControlPoints.TimeAssociation;
using PointsLib.Localisation;
using PointsLib.Targets;
using PointsLib.Targets.ProcessTargetCommands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PointsLib.ControlPoints.ShapeData
{
    [DataContract]
    public class CylinderShapeData : AxisFacingShapeData, ITargetShapeData
    {
        [DataMember(Name = "Radius")]
        private double _radius;

        [DataMember(Name = "Height")]
        private double _height;

        [DataMember(Name = "ProcessingCommands")]
        private List<IProcessTargetCommand> _processing_commands = new List<IProcessTargetCommand>();

        /// <summary>
        /// Four diagonal directions 90 degrees apart; DefaultScanWidth and DefaultScanHeight take
        /// the largest sine or cosine of each one plus the rotation.
        /// </summary>
        private static readonly List<Angle> test_angles = new List<Angle>()
        {
            Angle.CreateFromDegrees(45),
            Angle.CreateFromDegrees(135),
            Angle.CreateFromDegrees(-45),
            Angle.CreateFromDegrees(-135)
        };

        /// <summary>
        /// The list itself is returned, so edits through it change this shape.
        /// </summary>
        public List<IProcessTargetCommand> ProcessingCommands { get { return _processing_commands; } }

        public void AddProcessingCommand(IProcessTargetCommand command)
        {
            _processing_commands.Add(command);
        }

        public void RemoveProcessingCommand(IProcessTargetCommand command)
        {
            _processing_commands.Remove(command);
        }

        /// <summary>
        /// The radius of the target
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="value"/> is less than or 0</exception>
        public double Radius
        {
            get
            {
                return _radius;
            }
            set
            {
                if (value != _radius)
                {
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException("radius", locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
                    }

                    _radius = value;
                    notifyPropertyChanged(nameof(Radius));
                }
            }
        }

        /// <summary>
        /// The height of the cylinder
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="value"/> is less than or 0</exception>
        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                // Validation runs only on change, so the default height of 0 can be reassigned
                // without an exception, but halfDiagonal will still reject it.
                if (value != _height)
                {
                    if (value <= 0)
                    {
                        throw new ArgumentOutOfRangeException("value", locals.HEIGHT_MUST_BE_GREATER_THAN_ZERO);
                    }

                    _height = value;
                    notifyPropertyChanged(nameof(Height));
                }
            }
        }


        public Target CreateTarget(IControlPointTimeAssociation time_assoc)
        {
            return new CylinderTarget(time_assoc);
        }

        public ICalculatedShapeData CreateCalculatedShapeData()
        {
            return new CalculatedAxisFacingShapeData();
        }

        public double DefaultScanWidth
        {
            get
            {
                // With a 45 degree rotation the 45 degree test angle reaches 90 degrees, so the
                // largest sine is 1 and the width rises from about 2.83 to 4 times the
                // half-diagonal.
                return 4 * halfDiagonal() * test_angles.Max(ag => Math.Sin((double)ag + (double)RotationAboutFacing));
            }
        }

        public double DefaultScanHeight
        {
            get
            {
                // Cosine peaks where sine does not. With no rotation the largest cosine is about
                // 0.707, from the 45 and -45 degree angles; with a 45 degree rotation the -45
                // degree angle reaches 0 and gives 1.
                return 4 * halfDiagonal() * test_angles.Max(ag => Math.Cos((double)ag + (double)RotationAboutFacing));
            }
        }

        private double halfDiagonal()
        {
            if (Radius <= 0)
            {
                throw new InvalidOperationException(locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
            }

            if (Height <= 0)
            {
                throw new InvalidOperationException(locals.HEIGHT_MUST_BE_GREATER_THAN_ZERO);
            }

            // Half-diagonal of the side profile (radius by half height); radius 0.2 and height 0.8 give
            // sqrt(0.04 + 0.16) ≈ 0.447, and a width of 4 × 0.447 × 0.707 ≈ 1.26 with no rotation.
            return Math.Sqrt((Radius * Radius) + ((Height / 2) * (Height / 2)));
        }

        public ITargetShapeData DeepClone()
        {
            // Fields bypass the validating setters, commands are cloned one by one, and the
            // rotation is copied along with both facing angles.
            return new CylinderShapeData
            {
                _radius = _radius,
                _height = _height,
                _processing_commands = _processing_commands.Select(pc => pc.DeepClone()).ToList(),
                HorizontalFacingAngle = HorizontalFacingAngle,
                VetricalFacingAngle = VetricalFacingAngle,
                RotationAboutFacing = RotationAboutFacing
            };
        }
    }
}
