/*
 * PointXYZ with a settable timestamp; AddVector keeps that timestamp on the shifted copy.
 */
using System;
using MathsLib;

namespace PointsLib
{
    public class PointXYZt : PointXYZ, I4DCoordinate
    {
        private DateTime _time;

        public DateTime Time
        {
            get => this._time;

            set => _time = value;
        }
           
        /// <summary>
        /// Only derived types can create a point without a timestamp, which then holds
        /// default(DateTime) until Time is set.
        /// </summary>
        protected PointXYZt(double p_x, double p_y, double p_z) : base(p_x, p_y, p_z) { }
        
        public PointXYZt(double p_x, double p_y, double p_z, DateTime datetime) : base(p_x, p_y, p_z) => _time = datetime;

        /// <summary>
        /// The result keeps this point's time.
        /// </summary>
        public I4DCoordinate AddVector(Vector3d b) =>new PointXYZt(X + b.X, Y + b.Y, Z + b.Z, _time);
    }
}
