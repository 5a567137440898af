/*
 * Wraps Target.CentreFindByMean as a stateless processing command tagged for general targets. Its
 * action works on any Target, and DeepClone simply returns a new instance.
 */
using PointsLib;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("General")]
    public class ProcessTargetCentreFindByMean : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        public Action<Target> CreateTargetProcessingAction()
        {
            Action<Target> action = (t) =>
            {
                t.CentreFindByMean();
            };

            return action;
        }

        public IProcessTargetCommand DeepClone()
        {
            return new ProcessTargetCentreFindByMean();
        }
    }
}
