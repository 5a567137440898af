using MathsLib;
using PointsLib.Acquisition;
using PointsLib.ControlPoints.ShapeData;
using PointsLib.Targets;
using PointsLib.Targets.ProcessTargetCommands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using PointsLib.Localisation;

namespace PointsLib.ControlPoints.TimeAssociation
{
    /// <summary>
    /// An Association betweeen a control point and the time the scanner was at this location
    /// </summary>
    [DataContract]
    [KnownType(typeof(SquareShapeData))]
    [KnownType(typeof(RectangleShapeData))]
    [KnownType(typeof(CircleShapeData))]
    [KnownType(typeof(CylinderShapeData))]
    [KnownType(typeof(ProcessTargetSegmentByRange))]
    [KnownType(typeof(ProcessTargetSegmentByReflectance))]
    [KnownType(typeof(ProcessTargetSegmentByEcho))]
    [KnownType(typeof(ProcessTargetSegmentByDeviation))]
    [KnownType(typeof(ProcessTargetSegmentByNeighbours))]
    [KnownType(typeof(ProcessTargetCentreFindByMean))]
    [KnownType(typeof(ProcessTargetCentreFindByWeightedMean))]
    [KnownType(typeof(ProecesSquareTargetSegmentByLocalStandardDeviation))]
    [KnownType(typeof(ProcessSquareTargetSegmentByNormals))]
    public abstract class ControlPointTimeAssociationBase : IControlPointTimeAssociation
    {
        /// <summary>
        /// Scanner and true positions are kept as separate doubles so they serialise as plain
        /// numbers rather than as coordinate objects.
        /// </summary>
        [DataMember(Name = "ScannerX")]
        private double _scanner_x;

        [DataMember(Name = "ScannerY")]
        private double _scanner_y;

        [DataMember(Name = "ScannerZ")]
        private double _scanner_z;

        [DataMember(Name = "X")]
        private double _x;

        [DataMember(Name = "Y")]
        private double _y;

        [DataMember(Name = "Z")]
        private double _z;

        [DataMember(Name = "CalculatedShapeData")]
        private ICalculatedShapeData _calculated_shape_data;

        [DataMember(Name = "MaximumnPermisibleMovement")]
        private double _max_movement;

        /// <summary>
        /// Stored as a double even though it counts points.
        /// </summary>
        [DataMember(Name = "MinimumPermisibleScanPoint")]
        private double _min_points;

        [DataMember(Name = "CalculatedX")]
        private double _calculatedX;

        [DataMember(Name = "CalculatedY")]
        private double _calculatedY;

        [DataMember(Name = "CalculatedZ")]
        private double _calculatedZ;

        [DataMember(Name = "ProcessingCommands")]
        private List<IProcessTargetCommand> _processing_commands;

        [DataMember(Name = "ScanFieldOfView")]
        private ScanFieldOfView _scan_field_of_view;

        /// <summary>
        /// The unprocessed data represented by an Instance of IPointSet
        /// </summary>
        public abstract I3DPointSet<ITargetPoint> RawPoints
        {
            get;
        }

        /// <summary>
        /// The postion of the scanner whilst scanning this control point
        /// </summary>
        public I3DCoordinate scannerPosition
        {
            get
            {
                return CoordinateFactory.Create3DCartesian(_scanner_x, _scanner_y, _scanner_z);
            }
            private set
            {
                _scanner_x = value.X;
                _scanner_y = value.Y;
                _scanner_z = value.Z;
            }
        }

        /// <summary>
        /// A unique reference to the control point
        /// </summary>
        [DataMember(Name = "UniqueRef")]
        public Guid UniqueReference
        {
            get;
            private set;
        }

        /// <summary>
        /// The name of the control point
        /// </summary>
        [DataMember(Name = "Name")]
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// The time at which the point cloud was acquired
        /// </summary>
        [DataMember(Name = "AcquiredTime")]
        public DateTime Time
        {
            get
            {
                // Takes the time of the first raw point, so reading it may load the point file; it
                // depends on the point set holding at least one point.
                return RawPoints.FirstOrDefault().Time;
            }
            private set
            {
                // The time is always taken from the raw points, so a stored value is not kept.
            }
        }

        /// <summary>
        /// The ture position of the control point
        /// </summary>
        public I3DCoordinate TruePosition
        {
            get
            {
                return CoordinateFactory.Create3DCartesian(_x, _y, _z);
            }
            set
            {
                _x = value.X;
                _y = value.Y;
                _z = value.Z;

                // Setting the true position recalculates the residuals straight away, so Delta
                // values always follow the latest true and calculated positions.
                updateRediuals();
            }
        }

        /// <summary>
        /// The shap and diemsions of the taget
        /// </summary>
        [DataMember(Name = "TrueShapeData")]
        public ITargetShapeData TrueShapeData
        {
            get;
            set;
        }

        /// <summary>
        /// The calcualted shape and dimensions of the target
        /// </summary>
        public ICalculatedShapeData CalculatedShapeData
        {
            get
            {
                // Created lazily from TrueShapeData, so TrueShapeData must be set before this is
                // first read.
                return _calculated_shape_data ?? (_calculated_shape_data = TrueShapeData.CreateCalculatedShapeData());
            }
            set
            {
                _calculated_shape_data = value;
            }
        }

        /// <summary>
        /// Is this control point valid in point selection
        /// </summary>
        [DataMember(Name = "IsVaildByUser")]
        public bool IsValidByUser
        {
            get;
            set;
        }

        /// <summary>
        /// Is this instance valid to be selected by the process control point method
        /// </summary>
        [DataMember(Name = "IsValidByProcessing")]
        public bool IsValidByProcessing
        {
            get;
            set;
        }

        /// <summary>
        /// Has this contorl point been selected to be used in range calibration
        /// </summary>
        [DataMember(Name = "UseForRangeCalibration")]
        public bool UseForCalibration
        {
            get;
            set;
        }

        /// <summary>
        /// Should the control poin that is associated with the time also be processed on loading
        /// </summary>
        [DataMember(Name = "ProcessOnLoading")]
        public bool ProcessOnLoadingData
        {
            get;
            set;
        }

        /// <summary>
        /// Has the control point been processed
        /// </summary>
        [DataMember(Name = "IsProcessed")]
        public bool IsProcessed
        {
            get;
            private set;
        }

        /// <summary>
        /// The maximum allowed movement between cycles
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value"/> is less than 0</exception>
        public double MaxiumumPermittedMovement
        {
            get
            {
                return _max_movement;
            }
            set
            {
                // Zero is allowed here, meaning any movement at all fails the residual check.
                if (value >= 0)
                {
                    _max_movement = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("vaule", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
                }
            }
        }


        public double MinPermittedPoints
        {
            get
            {
                return _min_points;
            }
            set
            {
                // Unlike the movement limit, zero is refused here; the value must be strictly
                // positive.
                if(value > 0)
                {
                    _min_points = value;
                }
                else
                {
                    throw new ArgumentOutOfRangeException("vaule", locals.VALUE_MUST_BE_GREATER_THAN_ZERO);
                }
            }
        }

        /// <summary>
        /// The Processed calculated position of the control point
        /// </summary>
        public I3DCoordinate CalculatedPosition
        {
            get
            {
                return CoordinateFactory.Create3DCartesian(_calculatedX, _calculatedY, _calculatedZ);
            }
            set
            {
                _calculatedX = value.X;
                _calculatedY = value.Y;
                _calculatedZ = value.Z;

                // Residuals are recalculated after every change to the calculated position.
                updateRediuals();
            }
        }

        /// <summary>
        /// The X component of the residual
        /// </summary>
        [DataMember(Name = "DeltaX")]
        public double DeltaX
        {
            get;
            private set;
        }

        /// <summary>
        /// The Y component of the residual
        /// </summary>
        [DataMember(Name = "DeltaY")]
        public double DeltaY
        {
            get;
            private set;
        }

        /// <summary>
        /// The Z component of the residual
        /// </summary>
        [DataMember(Name = "DeltaZ")]
        public double DeltaZ
        {
            get;
            private set;
        }

        /// <summary>
        /// The non-vector component of the residual
        /// </summary>
        [DataMember(Name = "DeltaL")]
        public double DeltaL
        {
            get;
            private set;
        }

        /// <summary>
        /// The local taget created from the true shape data
        /// </summary>
        protected Target LocalTarget
        {
            get;
            set;
        }

        /// <summary>
        /// The Mean reflectance of the target
        /// </summary>
        [DataMember(Name = "MeanReflectance")]
        public double MeanReflectance
        {
            get;
            private set;
        }

        /// <summary>
        /// The standard deviation of the target
        /// </summary>
        [DataMember(Name = "StandardDeviationReflectance")]
        public double StandardDeviationReflectance
        {
            get;
            private set;
        }

        /// <summary>
        /// The Instance of I3DPointSet that contains the segmented and calcualted target points
        /// </summary>
        public I3DPointSet<ITargetPoint> ProcessedPoints
        {
            get
            {
                if (LocalTarget == null)
                {
                    throw new InvalidOperationException("Target Null; provide data before processing");
                }

                // Processing runs here when IsProcessed is false, but this does not set
                // IsProcessed or the reflectance figures; only ProcessTarget does that.
                if (!IsProcessed)
                {
                    LocalTarget.Process();
                }

                return LocalTarget.Points;
            }
        }

        public List<IProcessTargetCommand> ProcessingCommands
        {
            get
            {
                return _processing_commands;
            }
            set
            {
                _processing_commands = value;
            }
        }

        /// <summary>
        /// The field of view that the scanner was at when the points were acquired
        /// </summary>
        public ScanFieldOfView ScanFieldOfView
        {
            get
            {
                return _scan_field_of_view;
            }
        }

        /// <summary>
        /// The distance from the scanner to the control point
        /// </summary>
        public double ScanRange
        {
            get
            {
                // R of the true position, so this is the range from the origin of the coordinate
                // system.
                return TruePosition.R;
            }
        }

        protected ControlPointTimeAssociationBase() { }

        /// <summary>
        /// Creates a new instance of the ControlPointTimeAssociations clsss
        /// </summary>
        /// <param name="control_point">The control point to be associated with the give time</param>
        /// <param name="scanner_position">The position of the scanner whilst scanning the control point</param>
        public ControlPointTimeAssociationBase(ControlPoint control_point, I3DCoordinate scanner_position)
        {
            _x = control_point.X;
            _y = control_point.Y;
            _z = control_point.Z;

            Name = control_point.Name;

            UniqueReference = control_point.UniqueReference;

            IsValidByUser = control_point.IsValidByUser;

            ProcessOnLoadingData = control_point.ProcessOnLoadingData;

            // Validation runs in the setters below, so a control point with a negative movement
            // limit or a point minimum of zero or less makes construction throw.
            IsProcessed = false;

            MaxiumumPermittedMovement = control_point.MaxiumumPermittedMovement;

            MinPermittedPoints = control_point.MinPermittedPoints;

            _scanner_x = scanner_position.X;
            _scanner_y = scanner_position.Y;
            _scanner_z = scanner_position.Z;

            _scan_field_of_view = control_point.ScanFieldOfView;

            var _facing = scannerPosition.AsVector3d() - TruePosition.AsVector3d();

            TrueShapeData = control_point.ShapeData;
            // A fresh calculated shape is made from the control point's shape, so no calculated
            // angles are set at first.
            CalculatedShapeData = control_point.ShapeData.CreateCalculatedShapeData();
        }

        /// <summary>
        /// Proccesses the raw data into trimmed and calculated points
        /// </summary>
        public void ProcessTarget()
        {
            if (LocalTarget == null)
            {
                throw new TargetException("LocalTarget is null.  When deserialising a client time assocation you must provide points ");
            }


            // Processing must come before the statistics, because they are taken over the
            // processed points.
            LocalTarget.Process();

            // Average throws on an empty sequence, so processing must leave at least one point.
            MeanReflectance = LocalTarget.Points.Average(pt => pt.Reflectance);

            StandardDeviationReflectance = LocalTarget.Points.StandardDeviation(pt => pt.Reflectance);

            IsProcessed = true;
        }

        /// <summary>
        /// Updates all the residuals
        /// </summary>
        protected virtual void updateRediuals()
        {
            // CalculatedPosition always returns a new coordinate, so this check always passes.
            if (CalculatedPosition != null)
            {
                DeltaX = TruePosition.X - CalculatedPosition.X;
                DeltaY = TruePosition.Y - CalculatedPosition.Y;
                DeltaZ = TruePosition.Z - CalculatedPosition.Z;

                // Straight-line length of the residual, for example deltas of 3, 4 and 0 give 5.
                DeltaL = Math.Sqrt((DeltaX * DeltaX) + (DeltaY * DeltaY) + (DeltaZ * DeltaZ));

                // This only ever clears the flag; a residual back within tolerance does not set it
                // again.
                if (DeltaL > MaxiumumPermittedMovement)
                {
                    IsValidByProcessing = false;
                }
            }
        }

        /// <summary>
        /// Copies the base values fo the control point
        /// </summary>
        /// <param name="in_progress_clone"></param>
        protected void CloneBaseFields(ControlPointTimeAssociationBase in_progress_clone)
        {
            // Scanner position is copied first; TruePosition and CalculatedPosition each set off a
            // residual update in the clone.
            in_progress_clone.scannerPosition = CoordinateFactory.Create3DCartesian(_scanner_x, _scanner_y, _scanner_z);
            in_progress_clone.UniqueReference = UniqueReference;
            in_progress_clone.Name = Name;
            in_progress_clone.TruePosition = CoordinateFactory.Create3DCartesian(TruePosition.X, TruePosition.Y, TruePosition.Z);
            in_progress_clone.CalculatedPosition = CoordinateFactory.Create3DCartesian(CalculatedPosition.X, CalculatedPosition.Y, CalculatedPosition.Z);
            in_progress_clone.TrueShapeData = TrueShapeData.DeepClone();
            in_progress_clone.CalculatedShapeData = CalculatedShapeData.DeepClone();

            in_progress_clone.IsValidByProcessing = IsValidByProcessing;
            in_progress_clone.IsValidByUser = IsValidByUser;
            in_progress_clone.UseForCalibration = UseForCalibration;
            in_progress_clone.ProcessOnLoadingData = ProcessOnLoadingData;

            // Flags and statistics are copied after the positions, so any IsValidByProcessing
            // change made by the residual updates is overwritten with this instance's value.
            in_progress_clone.IsProcessed = IsProcessed;

            in_progress_clone.MaxiumumPermittedMovement = MaxiumumPermittedMovement;
            in_progress_clone.MinPermittedPoints = MinPermittedPoints;

            in_progress_clone.MeanReflectance = MeanReflectance;
            in_progress_clone.StandardDeviationReflectance = StandardDeviationReflectance;

            // Throws if no processing commands were ever assigned, because the list is null then.
            in_progress_clone._processing_commands = _processing_commands.Select(pc => pc.DeepClone()).ToList();

            in_progress_clone._scan_field_of_view = _scan_field_of_view;
        }

        /// <summary>
        /// Cloes the Control point association including reference to the raw data 
        /// </summary>
        /// <returns>An Instance of IControlPointTimeAssociation that is a deep clone of this instance</returns>
        public abstract IControlPointTimeAssociation DeepClone();
    }
}
