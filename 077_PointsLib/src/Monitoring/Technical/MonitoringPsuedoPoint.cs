using System;
using System.Linq;
using MathsLib;
using PointsLib.Rendering;
using PointsLib.Navigation;
using PointsLib.DataStructures;


namespace PointsLib.Monitoring.Technical
{
    /// <summary>
    /// This data structure encapsulates a monitoring psuedopoint
    /// </summary>
    public class MonitoringPsuedoPoint : IDisplacedPoint
    {
        private IMonitorable m_Reference;
        private Vector3d m_Offset;
        private I3DCoordinate m_ScannerLocation;

        /// <summary>
        /// The original x coordinate
        /// </summary>
        public double OriginalX
        {
            get
            {
                return m_Reference.X;
            }
        }

        /// <summary>
        /// The original y coordinate
        /// </summary>
        public double OriginalY
        {
            get
            {
                return m_Reference.Y;
            }
        }

        /// <summary>
        /// The original z coordinate
        /// </summary>
        public double OriginalZ
        {
            get
            {
                return m_Reference.Z;
            }
        }

        /// <summary>
        /// The X coordinate of the base point
        /// </summary>
        public double X
        {
            get
            {
                return m_Reference.X;
            }
        }

        /// <summary>
        /// The Y coordinate of the base point
        /// </summary>
        public double Y
        {
            get
            {
                return m_Reference.Y;
            }
        }

        /// <summary>
        /// The Z coordinate of the base-point
        /// </summary>
        public double Z
        {
            get
            {
                return m_Reference.Z;
            }
        }

        /// <summary>
        /// The X coordinate of the offset point
        /// </summary>
        public double OffsetX
        {
            get
            {
                return this.m_Reference.X + m_Offset.X;
            }
        }

        /// <summary>
        /// The Y coordinate of the offset point
        /// </summary>
        public double OffsetY
        {
            get
            {
                return this.m_Reference.Y + m_Offset.Y;
            }
        }

        /// <summary>
        /// The z coordinate of the offset point
        /// </summary>
        public double OffsetZ
        {
            get
            {
                return m_Reference.Z + m_Offset.Z;
            }
        }

        /// <summary>
        /// The radius of the base point in spherical coordinates
        /// </summary>
        public double R
        {
            get
            {
                // R is measured from the origin using the base point, not the offset point and not
                // the scanner location.
                return Math.Sqrt(X * X + Y * Y + Z * Z);
            }
        }

        /// <summary>
        /// The theta coordinate of the base point in spherical coordinates
        /// </summary>
        public Angle Theta
        {
            get
            {
                // At the origin Z / R would be 0 / 0, so a fixed 90 degrees is returned instead of
                // NaN.
                if (this.R == 0) { return Angle.CreateFromDegrees(90); }
                // Z / R stays within -1..1 for finite coordinates, so Acos is defined; for (0, 0,
                // 5) theta is 0.
                return Math.Acos(Z / R);
            }
        }

        /// <summary>
        /// The phi coordinate of the base point in spherical coordinates
        /// </summary>
        public Angle Phi
        {
            get
            {
                // Atan2 covers all four quadrants and returns zero at the origin, so no special
                // case is needed here.
                return Math.Atan2(Y, X);
            }
        }

        /// <summary>
        /// The displacement of the monitoring psuedo point
        /// </summary>
        public Vector3d Displacement
        {
            get
            {
                return m_Offset;
            }
        }

        /// <summary>
        /// The red colour component of the point in the range 0..255
        /// </summary>
        public byte Red
        {
            get
            {
                return m_Reference.Red;
            }
            set
            {
                // The colour setters write through to the shared reference point, so every pseudo
                // point built on the same reference sees the change.
                m_Reference.Red = value;
            }
        }

        /// <summary>
        /// The green colour component of the point in the range 0..255
        /// </summary>
        public byte Green
        {
            get
            {
                return m_Reference.Green;
            }
            set
            {
                m_Reference.Green = value;
            }
        }

        /// <summary>
        /// The blue colour component of the point in the range 0..255
        /// </summary>
        public byte Blue
        {
            get
            {
                return m_Reference.Blue;
            }
            set
            {
                m_Reference.Blue = value;
            }
        }

        /// <summary>
        /// The alpha colour (opacity) component of the point in the range 0..255
        /// </summary>
        public byte Alpha
        {
            get
            {
                return m_Reference.Alpha;
            }
            set
            {
                m_Reference.Alpha = value;
            }
        }

        /// <summary>
        /// The monitoring point representing the original scan point
        /// </summary>
        public IMonitorable ReferencePoint
        {
            get
            {
                return m_Reference;
            }
        }

        /// <summary>
        /// The intensity of the monitoring point
        /// </summary>
        public byte Intensity
        {
            get
            {
                return m_Reference.Intensity;
            }
        }

        /// <summary>
        /// The 16 bit intensity of the monitoring point
        /// </summary>
        public ushort Intensity16
        {
            get
            {
                return m_Reference.Intensity16;
            }
        }

        /// <summary>
        /// The point in 3d cartesian space where the scanner was at the time of the creation of the monitoring point
        /// </summary>
        public I3DCoordinate ScannerLocation
        {
            get
            {
                return m_ScannerLocation;
            }
        }

        /// <summary>
        /// Creates a new monitoring psuedo point from a monitoring point and an offset vector, and a scanner location
        /// </summary>
        /// <param name="reference">The reference point</param>
        /// <param name="offset">The offset vector</param>
        /// <param name="scannerLocation">The location of the scanner relative to the reference point</param>
        public MonitoringPsuedoPoint(IMonitorable reference, Vector3d offset, I3DCoordinate scannerLocation)
        {
            this.m_Reference = reference;
            this.m_Offset = offset;
            this.m_ScannerLocation = scannerLocation;
        }

        /// <summary>
        /// Creates a new monitoring psuedo point from a monitoring point and an offset vector, and a scanner location
        /// </summary>
        /// <param name="reference">The reference point</param>
        /// <param name="offset">The offset vector</param>
        public MonitoringPsuedoPoint(IMonitorable reference, Vector3d offset)
        {
            this.m_Reference = reference;
            this.m_Offset = offset;
            // Without an explicit scanner location the scanner is taken to be at the origin.
            this.m_ScannerLocation = CoordinateFactory.Create3DCartesian(0, 0, 0);
        }

        /// <summary>
        /// Creates a cartesian coordinate at the base point moved by the given vector
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        I3DCoordinate I3DCoordinate.AddVector(Vector3d b)
        {
            // The vector is added to the base point, not the offset point, so the displacement is
            // ignored here.
            return CoordinateFactory.Create3DCartesian(this.X + b.X, this.Y + b.Y, this.Z + b.Z);
        }

        #region Copying and Deep Cloning

        IDisplacedPoint IDeepCloneable<IDisplacedPoint>.DeepClone()
        {
            return DeepClone();
        }

        IDisplacedPoint IDeepCloneable3DCoordinate<IDisplacedPoint>.DeepCloneAt(I3DCoordinate coordinate)
        {
            return DeepCloneAt(coordinate);
        }

        IMonitorable IDeepCloneable<IMonitorable>.DeepClone()
        {
            return DeepClone();
        }

        IMonitorable IDeepCloneable3DCoordinate<IMonitorable>.DeepCloneAt(I3DCoordinate coordinate)
        {
            return DeepCloneAt(coordinate);
        }
        /// <summary>
        /// Creates a Vector3d equivalent to the same point
        /// </summary>
        /// <returns></returns>
        public Vector3d AsVector3d()
        {
            return new Vector3d(this.X, this.Y, this.Z);
        }

        /// <summary>
        /// Creates a Vector3d equivalent to the original point
        /// </summary>
        /// <returns></returns>
        public Vector3d AsOriginalVector3d()
        {
            return new Vector3d(this.OriginalX, this.OriginalY, this.OriginalZ);
        }

        /// <summary>
        /// Creates a deep copy of the monitoring pseudo point
        /// </summary>
        /// <returns></returns>
        public MonitoringPsuedoPoint DeepClone()
        {
            // The displacement is copied into a new vector so the clone does not share it with
            // this point.
            var disp = new Vector3d(this.Displacement.X, this.Displacement.Y, this.Displacement.Z);
            // The scanner location is passed on, so the clone keeps the same scanner position.
            return new MonitoringPsuedoPoint(this.ReferencePoint.DeepClone(), disp, this.ScannerLocation);
        }

        /// <summary>
        /// Creates a deep copy of the monitoring pseudo point, but at a new point in 3D cartesian space
        /// </summary>
        /// <param name="coordinate">The coordinate of the new point in 3D cartesian space</param>
        /// <returns></returns>
        public MonitoringPsuedoPoint DeepCloneAt(I3DCoordinate coordinate)
        {
            var disp = new Vector3d(this.Displacement.X, this.Displacement.Y, this.Displacement.Z);
            // Only the reference moves to the new coordinate; the displacement stays the same, so
            // the offset point moves with it.
            return new MonitoringPsuedoPoint(this.ReferencePoint.DeepCloneAt(coordinate), disp);
        }
        #endregion Copying and Deep cloning
    }
}
