using System;
using MathsLib;
using PointsLib.Rendering;



namespace PointsLib.Monitoring.Technical
{
    /// <summary>
    /// This class allows each monitoring point to have a unique id.
    /// This is required as there are problems when you have 2 monitoring points that occupy the same spatial space.
    /// </summary>
    internal class MonitoringPointWithID : MonitoringPoint, IMonitorableWithID
    {
        /// <summary>
        /// The property which stores the unique id
        /// </summary>
        public Guid ID { get; private set; }

        /// <summary>
        /// The constructor which creates a new instance of the class
        /// </summary>
        /// <param name="p_x">The x coordinate of the point</param>
        /// <param name="p_y"></param>
        /// <param name="p_z"></param>
        public MonitoringPointWithID(double p_x, double p_y, double p_z)
            : base(p_x, p_y, p_z)
        {

            // A new identifier is made on every construction; the clone methods then overwrite it
            // so copies keep the original identity.
            ID = Guid.NewGuid();
        }

        /// <summary>
        /// Function creating a deep clone of this point
        /// </summary>
        /// <returns>A monitoring point with a unique id</returns>
        public new IMonitorableWithID DeepClone()
        {
            // Colour, alpha, both intensities and ID are copied from the source point.
            return new MonitoringPointWithID(this.X, this.Y, this.Z)
            {
                Intensity16 = this.Intensity16,
                Intensity = this.Intensity,
                Red = this.Red,
                Green = this.Green,
                Blue = this.Blue,
                Alpha = this.Alpha,
                ID = this.ID
            };
        }

        /// <summary>
        /// Function creating a deep clone of this point but at a different location
        /// </summary>
        /// <param name="coordinate">A 3D coordinate indicating at the translation coordinate</param>
        /// <returns></returns>
        public IMonitorableWithID DeepCloneAt(I3DCoordinate coordinate)
        {
            return new MonitoringPointWithID(coordinate.X, coordinate.Y, coordinate.Z)
            {
                Intensity16 = this.Intensity16,
                Intensity = this.Intensity,
                Red = this.Red,
                Green = this.Green,
                Blue = this.Blue,
                Alpha = this.Alpha,
                ID = this.ID
            };
        }

        /// <summary>
        /// Explicit implementations let the IMonitorable views return clones that still keep the
        /// ID.
        /// </summary>
        IMonitorable IDeepCloneable3DCoordinate<IMonitorable>.DeepCloneAt(I3DCoordinate coord)
        {
            return this.DeepCloneAt(coord);
        }

        IMonitorable IDeepCloneable<IMonitorable>.DeepClone()
        {
            return this.DeepClone();
        }
    }
}
