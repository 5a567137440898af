/*
 * Describes a circular target by its radius and facing angles, plus an ordered list of processing
 * commands to run on it. It creates the matching CircularTarget and calculated shape data that
 * holds only facing angles. It derives a square default scan window from the diameter.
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
    public class CircleShapeData : FacingShapeData, ITargetShapeData
    {
        [DataMember(Name = "Radius")]
        private double _radius;

        [DataMember(Name = "ProcessingCommands")]
        private List<IProcessTargetCommand> _processing_commands = new List<IProcessTargetCommand>();

        /// <summary>
        /// Returns the live list, so callers that change it change this object.
        /// </summary>
        public List<IProcessTargetCommand> ProcessingCommands { get { return _processing_commands; } }

        public void AddProcessingCommand(IProcessTargetCommand command)
        {
            _processing_commands.Add(command);
        }

        public void RemoveProcessingCommand(IProcessTargetCommand command)
        {
            // Removing a command that is not in the list does nothing.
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
                // The check is skipped when the value is unchanged, so assigning 0 to a fresh
                // instance, whose radius starts at 0, does not throw.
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

        public Target CreateTarget(IControlPointTimeAssociation time_assoc)
        {
            return new CircularTarget(time_assoc);
        }

        public ICalculatedShapeData CreateCalculatedShapeData()
        {
            return new CalculatedFacingShapeData();
        }

        public double DefaultScanWidth
        {
            get
            {
                // A radius that was never assigned is still 0 and ends up here; a radius of 0.5
                // gives a width of 1.0.
                if (Radius <= 0)
                {
                    throw new InvalidOperationException(locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
                }

                return _radius * 2;
            }
        }

        public double DefaultScanHeight
        {
            get
            {
                if (Radius <= 0)
                {
                    throw new InvalidOperationException(locals.RADIUS_MUST_BE_GREATER_THAN_ZERO);
                }

                return _radius * 2;
            }
        }

        public ITargetShapeData DeepClone()
        {
            // Fields are copied directly, bypassing the validating setter, and each command is
            // deep cloned so the two lists share no commands.
            return new CircleShapeData()
            {
                _radius = _radius,
                _processing_commands = _processing_commands.Select(pc => pc.DeepClone()).ToList(),
                HorizontalFacingAngle = HorizontalFacingAngle,
                VetricalFacingAngle = VetricalFacingAngle
            };
        }
    }
}
