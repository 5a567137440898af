using System.Runtime.Serialization;
using PointsLib.Acquisition;
using PointsLib.ControlPoints.ShapeData;
using PointsLib.Targets;
using PointsLib.Targets.ProcessTargetCommands;

namespace PointsLib.ControlPoints.TimeAssociation
{
    public class ServerControlPointTimeAssociation : ControlPointTimeAssociationBase
    {
        private I3DPointSet<ITargetPoint> _raw_points;

        [DataMember(Name = "FilePath")]
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// Points are read from the file at Path on first access and kept; Path must name a
        /// readable file of a supported type by then.
        /// </summary>
        public override I3DPointSet<ITargetPoint> RawPoints
        {
            get
            {
                return _raw_points ?? (_raw_points = PointCloud.CreateFromFile(Path));
            }
        }
        
        /// <summary>
        /// Creates a new instance of the ControlPointTimeAssociations clsss
        /// </summary>
        /// <param name="path">The filepath to where the processed data will be serlisaed to; please specify the file type (and ensure that that file type is supported)</param>
        /// <param name="control_point">The control point to be associated with the give time</param>
        /// <param name="scanner_position">The position of the scanner whilst scanning the control point</param>
        public ServerControlPointTimeAssociation(string path, ControlPoint control_point, I3DCoordinate scanner_position)
            : base(control_point, scanner_position)
        {
            Path = path;

            // LocalTarget must be set before ProcessTarget, which throws when it is null.
            LocalTarget = TrueShapeData.CreateTarget(this);

            if (ProcessOnLoadingData)
            {
                ProcessTarget();
            }
        }

        /// <summary>
        /// for De-Serialisation
        /// </summary>
        private ServerControlPointTimeAssociation() { }

        public override IControlPointTimeAssociation DeepClone()
        {
            // The clone keeps the same file path, so it refers to the same raw data and does not
            // copy the points.
            ServerControlPointTimeAssociation clone = new ServerControlPointTimeAssociation()
            {
                Path = Path
            };

            CloneBaseFields(clone);

            return clone;
        }
    }
}
