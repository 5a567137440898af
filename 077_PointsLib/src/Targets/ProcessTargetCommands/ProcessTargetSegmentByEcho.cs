/*
 * Wraps Target.SegmentByEcho as a stateless command tagged "General". The action applies to any
 * target without parameters, and a clone is a fresh instance.
 */
using MathsLib;
using PointsLib.Scanners;
using System;
using System.Runtime.Serialization;

namespace PointsLib.Targets.ProcessTargetCommands
{
    [DataContract]
    [ProcessTargetCommandTargetType("General")]
    public class ProcessTargetSegmentByEcho : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        public Action<Target> CreateTargetProcessingAction()
        {
            Action<Target> action = (t) =>
            {
                t.SegmentByEcho();
            };

            return action;
        }

        public IProcessTargetCommand DeepClone()
        {
            return new ProcessTargetSegmentByEcho();
        }
    }
}
