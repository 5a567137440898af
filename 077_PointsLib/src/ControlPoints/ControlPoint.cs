/*
 * Holds one laser-scanner target: its position, per-axis motion limits, scan tolerances, shape
 * data and a dictionary of time associations keyed by acquisition time, serialised through
 * DataContract with four known shape-data types. Most setters store a value only when it differs
 * and then raise PropertyChanged named after the calling property. The constructor assigns a fresh
 * Guid, runs setDefaults through the validating setters, then creates an empty association
 * dictionary. IsScannable and the lazily cached ScanFieldOfView both derive from Position,
 * ScanRange, ScanPointDensity and ShapeData, so ShapeData must be set before either is read.
 * DeepClone copies backing fields directly and keeps the same Guid.
 */
using PointsLib.Acquisition;
using MathsLib;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using PointsLib.Localisation;
using System.Runtime.Serialization;
using System.Collections.Immutable;
using System.Linq;
using PointsLib.ControlPoints.TimeAssociation;
using PointsLib.ControlPoints.ShapeData;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace PointsLib.ControlPoints
{

  /// <summary>
  /// Points scanned by a laser scanner.
  /// </summary>
  [DataContract]
  [KnownType(typeof(SquareShapeData))]
  [KnownType(typeof(CircleShapeData))]
  [KnownType(typeof(RectangleShapeData))]
  [KnownType(typeof(CylinderShapeData))]
  public class ControlPoint : INotifyPropertyChanged, ILaserScannable, IUniquelyIdentifiable,
    IDeepCloneable<ControlPoint>
  {



    /// <summary>
    /// Set once in the constructor and copied unchanged by DeepClone, so a clone shares its
    /// source's identity.
    /// </summary>
    [DataMember(Name = "UniqueRef")]
    private Guid _unique_ref;
    public Guid UniqueReference => _unique_ref;


    [DataMember(Name = "Name")]
    private string _name;
    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        // The equality check means assigning the current value raises no PropertyChanged;
        // CallerMemberName fills in the property name, here "Name". The other notifying setters
        // follow the same pattern.
        if (value != _name)
        {
          _name = value;
          notifyPropertyChanged();
        }
      }
    }


    [DataMember(Name = "X")]
    private double _x;
    public double X
    {
      get
      {
        return _x;
      }
      set
      {
        if (value != _x)
        {
          _x = value;
          notifyPropertyChanged();
        }
      }
    }


    [DataMember(Name = "Y")]
    private double _y;
    public double Y
    {
      get
      {
        return _y;
      }
      set
      {
        if (value != _y)
        {
          _y = value;
          notifyPropertyChanged();
        }
      }
    }


    [DataMember(Name = "Z")]
    private double _z;
    public double Z
    {
      get
      {
        return _z;
      }
      set
      {
        if (value != _z)
        {
          _z = value;
          notifyPropertyChanged();
        }
      }
    }


    /// <summary>
    /// The getter builds a new coordinate from the three fields on every read. The setter writes
    /// the fields directly, bypassing X, Y and Z, so no PropertyChanged is raised and an already
    /// cached ScanFieldOfView is not rebuilt.
    /// </summary>
    public I3DCoordinate Position
    {
      get => CoordinateFactory.
        Create3DCartesian(this._x, this._y, this._z);
      set
      {
        _x = value.X;
        _y = value.Y;
        _z = value.Z;
      }
    }

    /// <summary>
    /// Per-axis limits default to 2, with each matching Use flag defaulting to false in
    /// setDefaults.
    /// </summary>
    [DataMember(Name = "MotionLimitX")]
    private double _x_motion_limit;
    public double LimitOnXMotion
    {
      get
      {
        return _x_motion_limit;
      }
      set
      {
        if (value != _x_motion_limit)
        {
          _x_motion_limit = value;
          notifyPropertyChanged();
        }
      }
    }

    [DataMember(Name = "MotionLimitY")]
    private double _y_motion_limit;
    public double LimitOnYMotion
    {
      get
      {
        return _y_motion_limit;
      }
      set
      {
        if (value != _y_motion_limit)
        {
          _y_motion_limit = value;
          notifyPropertyChanged();
        }
      }
    }

    [DataMember(Name = "MotionLimitZ")]
    private double _z_motion_limit;
    public double LimitOnZMotion
    {
      get
      {
        return _z_motion_limit;
      }
      set
      {
        if (value != _z_motion_limit)
        {
          _z_motion_limit = value;
          notifyPropertyChanged();
        }
      }
    }

    [DataMember(Name = "UseXMotionLimit")]
    private bool _use_x_motion_limit;
    public bool UseLimitOnXMotion
    {
      get
      {
        return _use_x_motion_limit;
      }
      set
      {
        if (value != _use_x_motion_limit)
        {
          _use_x_motion_limit = value;
          notifyPropertyChanged();
        }
      }
    }

    [DataMember(Name = "UseYMotionLimit")]
    private bool _use_y_motion_limit;
    public bool UseLimitOnYMotion
    {
      get
      {
        return _use_y_motion_limit;
      }
      set
      {
        if (value != _use_y_motion_limit)
        {
          _use_y_motion_limit = value;
          notifyPropertyChanged();
        }
      }
    }

    [DataMember(Name = "UseZMotionLimit")]
    private bool _use_z_motion_limit;
    public bool UseLimitOnZMotion
    {
      get
      {
        return _use_z_motion_limit;
      }
      set
      {
        if (value != _use_z_motion_limit)
        {
          _use_z_motion_limit = value;
          notifyPropertyChanged();
        }
      }
    }

    

    // target shape
    [DataMember(Name = "ShapeData")]
    public ITargetShapeData ShapeData { get; set; }

   

    /// <summary>
    /// The DataMember name, not the field name, is the key in serialised data, so it must stay as
    /// written for stored data to load.
    /// </summary>
    [DataMember(Name = "IsVaildByUser")]
    private bool _is_valid_by_user;
    public bool IsValidByUser
    {
      get
      {
        return _is_valid_by_user;
      }
      set
      {
        if (value != _is_valid_by_user)
        {
          _is_valid_by_user = value;
          notifyPropertyChanged();
        }
      }
    }

    [DataMember(Name = "UseForRangeCalibration")]
    private bool _use_for_range_calibration;
    public bool UseForRangeCalibration
    {
      get
      {
        return _use_for_range_calibration;
      }
      set
      {
        if (value != _use_for_range_calibration)
        {
          _use_for_range_calibration = value;
          notifyPropertyChanged();
        }
      }
    }



    /// <summary>
    /// Auto-properties, so changes raise no PropertyChanged; both default to true in setDefaults.
    /// </summary>
    [DataMember(Name = "ProcessOnLoading")]
    public bool ProcessOnLoadingData { get; set; }

    /// <summary>
    /// When false, IsScannable returns false regardless of geometry.
    /// </summary>
    [DataMember(Name = "IsScanableByUser")]
    public bool IsScanableByUser { get; set; }

    [DataMember(Name = "MaximumnPersiableMovement")]
    private double _max_movement;
    /// <summary>
    /// Maximum difference between stage 1 and stage 2 points which may
    /// be considered the same point
    /// </summary>
    public double MaxiumumPermittedMovement
    {
      get
      {
        return _max_movement;
      }
      set
      {
        if (value != _max_movement)
        {
          // Zero and positive values are accepted; a negative value throws before anything is
          // stored. Assigning the current value skips validation entirely.
          if (value >= 0)
          {
            _max_movement = value;
            notifyPropertyChanged();
          }
          else
          {
            throw new ArgumentOutOfRangeException(
        "vaule", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
          }
        }
      }
    }

    [DataMember(Name = "MinimumPermissableScanPoint")]
    private double _min_points;
    /// <summary>
    /// Minimum count of points identified in the scan to be
    /// trusted
    /// </summary>
    public double MinPermittedPoints
    {
      get
      {
        return _min_points;
      }
      set
      {
        if (value != _min_points)
        {
          // Must be strictly positive, so zero throws here, unlike MaxiumumPermittedMovement.
          if (value > 0)
          {
            _min_points = value;
            notifyPropertyChanged();
          }
          else
          {
            throw new ArgumentOutOfRangeException(
          "vaule", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
          }
        }
      }
    }

    /// <summary>
    /// TimeAssocations returns this dictionary itself. CreateAndAddTimeAssociation replaces the
    /// instance, so a reference taken earlier stops reflecting later additions.
    /// </summary>
    [DataMember(Name = "TimeAsscoations")]
    private Dictionary<DateTime, IControlPointTimeAssociation> _time_asscoations;
    public IDictionary<DateTime, IControlPointTimeAssociation>
      TimeAssocations => _time_asscoations;

    /// <summary>
    /// setDefaults runs before any handler can subscribe, so its setters raise no events; the
    /// dictionary is created afterwards.
    /// </summary>
    public ControlPoint()
    {
      _unique_ref = Guid.NewGuid();
      setDefaults();
      _time_asscoations = new Dictionary<DateTime, IControlPointTimeAssociation>();
    }

    /// <summary>
    /// Uses the coordinate (0, 0, 0) as the scanner position.
    /// </summary>
    public void CreateAndAddTimeAssociation(
      DateTime acquisition_time, string path_to_scan)
    {
      this.CreateAndAddTimeAssociation(acquisition_time, path_to_scan,
        CoordinateFactory.Create3DCartesian(0, 0, 0));
    }

    public void CreateAndAddTimeAssociation(
      DateTime acquisition_time, string path_to_scan,
      I3DCoordinate scanner_position)
    {
      // Copies the current associations, adds to the copy, then swaps the field. Dictionary.Add
      // throws on a duplicate acquisition_time before the swap, leaving the existing associations
      // untouched.
      var _assocations = this.TimeAssocations.ToDictionary(
         kvp => kvp.Key, kvp => kvp.Value);
      _assocations.Add(acquisition_time,
           new ServerControlPointTimeAssociation(path_to_scan, this,
            scanner_position));
      _time_asscoations = _assocations;
      this.notifyPropertyChanged(() => this.TimeAssocations);
    }

    [ApplicationDevelopmentAttribute("Control Point deafults",
      "Should propable load a `defaults' files")]
    private void setDefaults()
    {
      // Values go through the setters, so validation applies: 4, 50 and 0.01 all pass their
      // positive checks.
      UseLimitOnXMotion = false;
      UseLimitOnYMotion = false;
      UseLimitOnZMotion = false;
      LimitOnXMotion = 2;
      LimitOnYMotion = 2;
      LimitOnZMotion = 2;
      MaxiumumPermittedMovement = 4;
      MinPermittedPoints = 50;
      ScanPointDensity = 0.01;
      UseForRangeCalibration = true;

      IsValidByUser = true;
      IsScanableByUser = true;
      ProcessOnLoadingData = true;
    }


    #region Interface Implementations

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// The handler is copied to a local first, so a handler removed between the null check and the
    /// call cannot cause a null invocation.
    /// </summary>
    private void notifyPropertyChanged(
      [CallerMemberName] String property_name = "")
    {
      var propertyChanged = this.PropertyChanged;
      if (propertyChanged != null)
        propertyChanged(this, new PropertyChangedEventArgs(property_name));
    }

    #endregion



    #endregion





    [DataMember(Name = "ScanPointDensity")]
    private double _scan_point_density;
    public double ScanPointDensity
    {
      get
      {
        return _scan_point_density;
      }
      set
      {
        // Zero or negative throws ArgumentException. There is no equality check and no
        // PropertyChanged, and changing the density does not rebuild a cached ScanFieldOfView.
        if (value <= 0)
        {
          throw new ArgumentException(
            locals.POINT_SPACEING_MUST_BE_GREATER_THAN_ZERO, "value");
        }
        else
        {
          _scan_point_density = value;
        }
      }
    }

    [DataMember(Name = "ScanFieldOfView")]
    private ScanFieldOfView _scan_field_of_view;
    /// <summary>
    /// Checks run in order and stop at the first failure. The range test comes first, which keeps
    /// ScanFieldOfView from being built, since building it throws on a non-positive range. A null
    /// ShapeData throws at the density test.
    /// </summary>
    public bool IsScannable
    {
      get
      {
        if (ScanRange <= 0)
        {
          return false;
        }
        if (IsScanableByUser == false)
        {
          return false;
        }
        // The density must fit within both shape dimensions: with density 0.01, a shape width of
        // 0.005 makes the point unscannable.
        if (ScanPointDensity > this.ShapeData.DefaultScanHeight
          || ScanPointDensity > this.ShapeData.DefaultScanWidth)
        {
          return false;
        }
        if (this.ScanFieldOfView is null)
        {
          return false;
        }
        // A zero-width window, such as one from a shape width of 0, gives equal start and end
        // angles and makes the point unscannable.
        if ((double)this.ScanFieldOfView.StartHorizontal ==
          (double)this.ScanFieldOfView.EndHorizontal)
        {
          return false;
        }
        if ((double)this.ScanFieldOfView.StartVertical ==
          (double)this.ScanFieldOfView.EndVertical)
        {
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Built on first read, or taken from deserialised data, and cached afterwards. Later changes
    /// to position, density or shape data leave the cached window unchanged.
    /// </summary>
    public ScanFieldOfView ScanFieldOfView => _scan_field_of_view ??
      (_scan_field_of_view = GetDefaultScanFileOfView());

    public double ScanRange => Position.R;

    /// <summary>
    /// Works out an angular window centred on the target's Phi and Theta, spanning the shape's default width
    /// and height as seen from the current range.
    /// </summary>
    private ScanFieldOfView GetDefaultScanFileOfView()
    {
      double vertical_angluar_resolution;
      double horizonal_angluar_resolution;

      // Throws InvalidOperationException on a non-positive range, so callers should check
      // ScanRange first, as IsScannable does.
      if (ScanRange <= 0)
      {
        throw new InvalidOperationException(
          locals.RANGE_MUST_BE_GREATER_THAN_ZERO);
      }
      else
      {
        // Half the point spacing over the range gives the angular step: density 0.01 at range 10
        // gives atan(0.0005), about 0.0005 radians. Both axes use this same step.
        vertical_angluar_resolution =
          Math.Atan((0.5 * this.ScanPointDensity) / ScanRange);
        horizonal_angluar_resolution = vertical_angluar_resolution;
      }

      // Half the shape width divided by range is subtracted from and added to Phi: width 0.2 at
      // range 10 gives Phi ± 0.01. Height and Theta are handled the same way below.
      Angle horizontal_start = (Angle)
        ((double)this.Position.Phi - 0.5 * this.ShapeData.DefaultScanWidth / ScanRange);
      Angle horizontal_end = (Angle)
        ((double)this.Position.Phi + 0.5 * this.ShapeData.DefaultScanWidth / ScanRange);
      Angle vertical_start = (Angle)
        ((double)this.Position.Theta - 0.5 * this.ShapeData.DefaultScanHeight / ScanRange);
      Angle vertical_end = (Angle)
        ((double)this.Position.Theta + 0.5 * this.ShapeData.DefaultScanHeight / ScanRange);

      // The arguments are vertical start, vertical end, then horizontal resolution, followed by
      // horizontal start, horizontal end, then vertical resolution. Both resolutions are equal, so
      // this pairing does not change the result.
      return new ScanFieldOfView(
        vertical_start,
        vertical_end,
        horizonal_angluar_resolution,
        horizontal_start,
        horizontal_end,
        vertical_angluar_resolution);
    }

    /// <summary>
    /// The object initializer runs the constructor first, giving a new Guid, defaults and an empty
    /// dictionary, then overwrites backing fields without validation or events. The association
    /// dictionary is new but holds the same association objects. ScanFieldOfView is assigned as is,
    /// ShapeData.DeepClone throws if ShapeData is null, and PropertyChanged subscribers are not
    /// carried over.
    /// </summary>
    public ControlPoint DeepClone() => new ControlPoint
    {
      _is_valid_by_user = _is_valid_by_user,
      _max_movement = _max_movement,
      _min_points = _min_points,
      _name = _name,
      _scan_field_of_view = _scan_field_of_view,
      _scan_point_density = _scan_point_density,
      _time_asscoations = _time_asscoations.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
      _unique_ref = _unique_ref,
      _use_for_range_calibration = _use_for_range_calibration,
      _use_x_motion_limit = _use_x_motion_limit,
      _use_y_motion_limit = _use_y_motion_limit,
      _use_z_motion_limit = _use_z_motion_limit,
      _x = _x,
      _x_motion_limit = _x_motion_limit,
      _y = _y,
      _y_motion_limit = _y_motion_limit,
      _z = _z,
      _z_motion_limit = _z_motion_limit,
      ShapeData = ShapeData.DeepClone(),
      ProcessOnLoadingData = ProcessOnLoadingData,
      IsScanableByUser = IsScanableByUser
    };

    protected void notifyPropertyChanged<T>(
      Expression<Func<T>> expression)
    {
      // A lambda whose body is not a member access, such as () => 5, makes this cast throw
      // InvalidCastException.
      var memberExpression = (MemberExpression)expression.Body;

      var propertyChanged = this.PropertyChanged;
      if (propertyChanged != null)
        propertyChanged(this, new PropertyChangedEventArgs(
          memberExpression.Member.Name));
    }

  }

  /// <summary>
  /// Carries only a message, and its internal constructor limits creation to this assembly.
  /// </summary>
  class ControlPointException : Exception
  {
    internal ControlPointException(string message) : base(message) { }
  }
}
