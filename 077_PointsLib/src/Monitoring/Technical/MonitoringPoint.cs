using System.Xml.Serialization;
using MathsLib;
using PointsLib.DataStructures;
using PointsLib.Monitoring;
using PointsLib.Monitoring.Technical;
using PointsLib.Navigation;
using PointsLib.Rendering;
using Utilities;
using PointsLib.Localisation;

namespace PointsLib.Monitoring.Technical
{
    /// <summary>
    /// This data structure encapsulates a monitoring point in 3d space
    /// </summary>
    internal class MonitoringPoint : PointXYZt, IMonitorable
    {
        #region public_properties
        /// <summary>
        /// The red colour component of the point in the range 0..255
        /// </summary>
        public byte Red
        {
            get;
            set;
        }
        /// <summary>
        /// The green colour component of the point in the range 0..255
        /// </summary>
        public byte Green
        {
            get;
            set;
        }

        /// <summary>
        /// The blue colour component of the point in the range 0..255
        /// </summary>
        public byte Blue
        {
            get;
            set;
        }

        /// <summary>
        /// The alpha colour (opacity) component of the point in the range 0..255
        /// </summary>
        public byte Alpha
        {
            get;
            set;
        }
        /// <summary>
        /// 8 bit Intensity value of the point
        /// </summary>
        public byte Intensity
        {
            get;
            set;
        }
        /// <summary>
        /// 16 bit Intensity value of the point
        /// </summary>
        public ushort Intensity16
        {
            get;
            set;
        }
        #endregion public_properties
        #region constructors

        /// <summary>
        /// Creates a new monitoring point at the given location
        /// </summary>
        /// <param name="p_x">The x location of the point</param>
        /// <param name="p_y">The y location of the point</param>
        /// <param name="p_z">The z location of the point</param>
        public MonitoringPoint(double p_x, double p_y, double p_z)
            : base(p_x, p_y, p_z)
        {

        }
        #endregion constructors
        #region Copying and Deep Cloning
        /// <summary>
        /// Creates a deep copy of the point
        /// </summary>
        /// <returns></returns>
        public new IMonitorable DeepClone()
        {
            // All colour components, including alpha, and the intensities are copied from the source
            // point.
            return new MonitoringPoint(this.X, this.Y, this.Z)
            {
                Intensity16 = this.Intensity16,
                Intensity = this.Intensity,
                Red = this.Red,
                Green = this.Green,
                Blue = this.Blue,
                Alpha = this.Alpha
            };
        }

        /// <summary>
        /// Creates a deep copy of the point at a different location
        /// </summary>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        public IMonitorable DeepCloneAt(I3DCoordinate coordinate)
        {
            // Same fields as DeepClone, but the location comes from the coordinate passed in; the
            // coordinate must not be null.
            return new MonitoringPoint(coordinate.X, coordinate.Y, coordinate.Z)
            {
                Intensity16 = this.Intensity16,
                Intensity = this.Intensity,
                Red = this.Red,
                Green = this.Green,
                Blue = this.Blue,
                Alpha = this.Alpha
            };
        }

        #endregion Copying and Deep Cloning
    }
}
