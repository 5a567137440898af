/*
 * Holds a range threshold and builds an action that calls Target.SegmentByRange with it, for any
 * target type. The threshold must be above zero when set through the property or the one-argument
 * constructor.
 */
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("General")]
    public class ProcessTargetSegmentByRange : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        [DataMember(Name="RangeThreshold")]
        double _range_threshold;

        public double RangeThreshold
        {
            get
            {
                return _range_threshold;
            }
            set
            {
                // Zero and negative values throw, so only a positive threshold can be assigned.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.RANGE_THRESHOLD_MUST_BE_GREATER_THAN_ZERO);
                }
                _range_threshold = value;
            }
        }

        /// <summary>
        /// Leaves the threshold at zero, below the range the setter allows, until RangeThreshold is
        /// assigned.
        /// </summary>
        public ProcessTargetSegmentByRange()
        {

        }

        public ProcessTargetSegmentByRange(double threshold)
        {
            RangeThreshold = threshold;
        }

        /// <summary>
        /// The threshold is read when the action runs, so it reflects the command's value at that
        /// time.
        /// </summary>
        public Action<Target> CreateTargetProcessingAction()
        {
            Action<Target> action = (t) =>
            {
                t.SegmentByRange(RangeThreshold);
            };

            return action;
        }

        public IProcessTargetCommand DeepClone()
        {
            return new ProcessTargetSegmentByRange()
            {
                _range_threshold = this._range_threshold,
            };
        }
    }
}
