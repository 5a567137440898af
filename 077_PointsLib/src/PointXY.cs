/*
 * Mutable 2D point holding X and Y, with derived polar values: R is the distance from the origin
 * and Phi is the Atan2 angle of (X, Y). Equals compares both coordinates with ==.
 */
using System;
using System.Text;
using MathsLib;
using PointsLib.Navigation;

namespace PointsLib
{
    public class PointXY : I2DCoordinate
    {
        private double _x;
        private double _y;

        public double X
        {
            get => _x;
            set => _x = value;
        }

        public double Y
        {
            get => _y;
            set => _y = value;
        }

        public double R => Math.Sqrt((_x * _x) + (_y * _y));

        public Angle Phi => Math.Atan2(Y, X);

        public PointXY(double p_x, double p_y)
        {
            _x = p_x;
            _y = p_y;
        }

        public override string ToString() => new StringBuilder("{").Append(_x.ToString("N3")).Append(",").Append(_y.ToString("N3")).Append("}").ToString();

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            return !(!(obj is PointXY other)) && (this._x == other.X && this._y == other.Y);
        }

        /// <summary>
        /// Combines the coordinate hashes with the 17/31 multiply-add pattern. Because X and Y can
        /// be set, changing a point that is used as a hash key changes its hash.
        /// </summary>
        public override int GetHashCode() => unchecked ((17 * 31) + this._x.GetHashCode()) * 31 + this._y.GetHashCode();
    }
}
