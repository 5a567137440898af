/*
 * Holds one deviation threshold and builds an action that passes it to Target.SegementByDeviation,
 * for any target type. The threshold is data-contract serialised under the name
 * "DeviationThreshold" and copied directly when cloning.
 */
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("General")]
    public class ProcessTargetSegmentByDeviation : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        [DataMember(Name = "DeviationThreshold")]
        double _deviation_threshold;

        public double DeviationThreshold
        {
            get
            {
                return _deviation_threshold;
            }
            set
            {
                // Zero is accepted; only negative thresholds throw.
                if (value < 0.0)
                {
                    throw new ArgumentOutOfRangeException("value", Localisation.locals.DEVIATION_THRESHOLD_MUST_BE_GREATER_THAN_ZERO);

                }
                _deviation_threshold = value;
            }
        }
        /// <summary>
        /// Leaves the threshold at zero, a value the setter would also accept.
        /// </summary>
        public ProcessTargetSegmentByDeviation()
        {

        }
        public ProcessTargetSegmentByDeviation(double deviation_threshold)
        {
            DeviationThreshold = deviation_threshold;
        }

        public Action<Target> CreateTargetProcessingAction()
        {
            // The lambda reads DeviationThreshold when it runs, so later changes to this command
            // still apply.
            Action<Target> action = (t) =>
            {
                t.SegementByDeviation(DeviationThreshold);
            };
            return action;
        }

        public IProcessTargetCommand DeepClone()
        {
            return new ProcessTargetSegmentByDeviation()
            {
                _deviation_threshold = this._deviation_threshold,
            };
        }
    }
}
