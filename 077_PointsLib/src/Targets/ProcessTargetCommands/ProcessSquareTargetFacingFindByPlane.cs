/*
 * Builds a command whose action requires a target of exactly SquareTarget type, throwing
 * TargetException otherwise, and then calls FacingFindByPlane on it. The command has no state, so
 * a clone is just a new instance.
 */
using PointsLib;
using System;

namespace PointsLib.Targets.ProcessTargetCommands
{
    public class ProcessSquareTargetFacingFindByPlane : IProcessTargetCommand, IDeepCloneable<IProcessTargetCommand>
    {
        public Action<Target> CreateTargetProcessingAction()
        {
            Action<Target> action = (t) =>
            {
                if (t.GetType() != typeof(SquareTarget))
                {
                    throw new TargetException("Target type must be square");
                }

                SquareTarget ts = (SquareTarget)t;
                ts.FacingFindByPlane();
            };

            return action;
        }

        public IProcessTargetCommand DeepClone()
        {
            return new ProcessSquareTargetFacingFindByPlane();
        }
    }
}
