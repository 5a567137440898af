/*
 * Timestamped 3D trajectory point that also carries a direction vector.
 */
using System;
using MathsLib;

namespace PointsLib
{
    public class TrajectoryPoint : PointXYZt
    {
        private Vector3d _direction;

        /// <summary>
        /// Normalised direction vector of this point in a cartesian system.
        /// </summary>
        public Vector3d Direction
        {
            get => _direction;

            set
            {
                // Rejects null and stores the normalised vector, so assigning (0, 3, 4) stores (0,
                // 0.6, 0.8).
                if(value is null)
                    throw new ArgumentNullException(nameof(Direction));
                
                _direction = value.Normalised;
            }
        }

        /// <summary>
        /// Uses the base constructor without a time, so Time stays default(DateTime), and the
        /// direction starts as the zero vector.
        /// </summary>
        public TrajectoryPoint(double p_x, double p_y, double p_z) : base(p_x, p_y, p_z) =>
            _direction = new Vector3d(0.0, 0.0, 0.0);

        /// <summary>
        /// Stores direction as given without passing through the normalising setter.
        /// </summary>
        public TrajectoryPoint(double p_x, double p_y, double p_z, Vector3d direction) : base(p_x, p_y, p_z) => _direction = direction;
    }
}
