using System.Collections.Generic;
using System.ComponentModel;
using PointsLib.Targets.ProcessTargetCommands;
using Utilities;

//This file defines the shapes of the positional data attached to a given target on a locus.
namespace PointsLib.ControlPoints.ShapeData;
/// <summary>
/// Shape data raises property change notifications and must deep clone, so a copy never shares its
/// command list with the original.
/// </summary>
public interface
  ITargetShapeData
  : INotifyPropertyChanged, IDeepCloneable<ITargetShapeData>
{

  /// <summary>
  /// Commands are kept in list order, so the order they are added is the order they are held.
  /// </summary>
  List<IProcessTargetCommand> ProcessingCommands { get; }
  void AddProcessingCommand(IProcessTargetCommand command);

  void RemoveProcessingCommand(IProcessTargetCommand command);


  //Creation of a target from the target shape data.
  PointsLib.Targets.Target CreateTarget(PointsLib.ControlPoints.TimeAssociation.IControlPointTimeAssociation time_assoc);

  //creation of calculated shape data from the target.
  ICalculatedShapeData CreateCalculatedShapeData();

  /// <summary>
  /// Default scan window size used when a target is scanned from this shape.
  /// </summary>
  double DefaultScanWidth { get; }
  double DefaultScanHeight { get; }
}
