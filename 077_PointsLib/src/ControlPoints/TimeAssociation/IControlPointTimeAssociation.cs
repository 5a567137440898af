using System;
using PointsLib.Targets;
using PointsLib.ControlPoints.ShapeData;
using PointsLib.Acquisition;
using Utilities;

namespace PointsLib.ControlPoints.TimeAssociation;

/// <summary>
/// One measurement of a control point at a single time, with true and calculated positions, shape
/// data and validity flags.
/// </summary>
public interface
IControlPointTimeAssociation
: IDeepCloneable <IControlPointTimeAssociation>
{
  //a way of uniquely referencing the control point
  public Guid UniqueReference { get; }
  public string Name { get; }

  /// <summary>
  /// Time is the moment of measurement and distinguishes repeated measurements of the same control
  /// point.
  /// </summary>
  public DateTime Time { get; }          //time of measurement
  /// <summary>
  /// Raw points are as acquired; processed points are what remains after the shape's processing
  /// commands have run.
  /// </summary>
  public I3DPointSet<ITargetPoint> RawPoints { get; } //acquired points
  public I3DPointSet<ITargetPoint> ProcessedPoints { get; } //processed points


  public I3DCoordinate TruePosition { get; set; }   //true position
  public I3DCoordinate CalculatedPosition { get; set; } //position from points.
  /// <summary>
  /// Read only, unlike the true and calculated positions, which callers may replace.
  /// </summary>
  public I3DCoordinate scannerPosition { get; }

  public ITargetShapeData TrueShapeData { get; set; }       //loaded up from file.
  public ICalculatedShapeData CalculatedShapeData { get; set; } //calculated shape data

  /// <summary>
  /// Each delta compares the true position with the calculated position from points.
  /// </summary>
  public double DeltaX { get; }  //deltaX between true position and measured position
  public double DeltaY { get; }  //deltaY between true position and measured position
  public double DeltaZ { get; }  //deltaZ between true position and measured position


  /// <summary>
  /// DeltaL is a length, so it carries no sign, unlike the per axis deltas.
  /// </summary>
  public double DeltaL { get; }  //length between true position and measured position
  

  /// <summary>
  /// The user flag and the processing flag are held separately, so processing never overrides a
  /// user decision.
  /// </summary>
  public bool IsValidByUser { get; set; } //whether the data is valid or not according to the user
  public bool IsValidByProcessing { get; set; } //whether the data is valid or not.
  public bool ProcessOnLoadingData { get; set; } //whether to load in the raw and then process.

  public double MaxiumumPermittedMovement { get; set; }
  public double MinPermittedPoints { get; set; }


  public double MeanReflectance { get; }
  public double StandardDeviationReflectance { get; }


  /// <summary>
  /// Processing fills the processed points and calculated data from the raw points.
  /// </summary>
  public void ProcessTarget();



  public ScanFieldOfView ScanFieldOfView { get; }
  public double ScanRange { get; }
}
