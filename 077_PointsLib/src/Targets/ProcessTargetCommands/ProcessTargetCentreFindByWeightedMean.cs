/*
 * Wraps Target.CentreFindByWeightedMean as a stateless command tagged "General". The action
 * applies to any Target and needs no settings, so cloning just creates a new instance.
 */
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("General")]
    public class ProcessTargetCentreFindByWeightedMean : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        public Action<Target> CreateTargetProcessingAction()
        {
            Action<Target> action = (t) =>
            {
                t.CentreFindByWeightedMean();
            };

            return action;
        }

        public IProcessTargetCommand DeepClone()
        {
            return new ProcessTargetCentreFindByWeightedMean();
        }
    }
}
