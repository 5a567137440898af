/*
 * Declares a deep-cloneable command that builds an action for processing a Target.
 */
using System;
using Utilities;

namespace PointsLib.Targets.ProcessTargetCommands;
public interface IProcessTargetCommand : IDeepCloneable<IProcessTargetCommand>
{
  public Action<Target> CreateTargetProcessingAction();
}
