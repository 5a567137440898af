/*
 * Carries one compensation record: an id, a validity flag, a timestamp, a 3D center point and
 * normal vector, and vertical, radial and tangential errors. Equality and hashing compare the
 * timestamp exactly and every coordinate and error after rounding to ten decimal places, so tiny
 * floating-point noise does not make two records differ. Id and IsValid take part in neither, so
 * records with different ids but the same measured data are equal.
 */
using System;
using System.Windows.Media.Media3D;

namespace GarroDex.Presentation.EightAxis
{
    public class CompensationDto
    {
        #region Constructors
        public CompensationDto(int id,
            bool isValid,
            DateTime timeStamp,
            Vector3D center, 
            Vector3D normal,
            double verticalError,
            double radialError,
            double tangentialError)
        {
            Id = id;
            // The argument is one second in ticks (10,000 × 1000 = 10,000,000). Because Equals
            // compares TimeStamp exactly, the stored value decides which records can match.
            TimeStamp = timeStamp.Truncate(TimeSpan.TicksPerMillisecond * 1000);
            Center = center;
            Normal = normal;
            VerticalError = verticalError;
            RadialError = radialError;
            TangentialError = tangentialError;
            IsValid = isValid;
        }
        #endregion

        #region Properties
        public int Id { get; }
        public DateTime TimeStamp { get; }
        public Vector3D Center { get; }
        public Vector3D Normal { get; }
        public double VerticalError { get; }
        public double RadialError { get; }
        public double TangentialError { get; }

        public bool IsValid { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Math.Round with ten digits uses banker's rounding at midpoints. For example,
        /// 1.23456789012345 becomes 1.2345678901, so values that differ only past the tenth decimal
        /// compare equal.
        /// </summary>
        private double Round(double value)
        {
            // round the floating to the 10th digits 
            return Math.Round(value, 10);
        }

        protected bool Equals(CompensationDto other)
        {
            // timestamps are the same
            return TimeStamp.Equals(other.TimeStamp) &&
                // center
                Round(Center.X).Equals(Round(other.Center.X)) &&
                Round(Center.Y).Equals(Round(other.Center.Y)) &&
                Round(Center.Z).Equals(Round(other.Center.Z)) &&
                // normal vector
                Round(Normal.X).Equals(Round(other.Normal.X)) &&
                Round(Normal.Y).Equals(Round(other.Normal.Y)) &&
                Round(Normal.Z).Equals(Round(other.Normal.Z)) &&
                // errors
                Round(VerticalError).Equals(Round(other.VerticalError)) &&
                Round(RadialError).Equals(Round(other.RadialError)) &&
                Round(TangentialError).Equals(Round(other.TangentialError));
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Comparing exact types means an instance of a derived type never equals a base
            // instance, which keeps the relation symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CompensationDto) obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the multiply by 397 wrap on overflow instead of throwing. Each step
            // hashes the same rounded values that Equals compares, so equal records produce equal
            // hashes.
            unchecked
            {
                var hashCode = TimeStamp.GetHashCode();

                hashCode = (hashCode * 397) ^ Round(Center.X).GetHashCode();
                hashCode = (hashCode * 397) ^ Round(Center.Y).GetHashCode();
                hashCode = (hashCode * 397) ^ Round(Center.Z).GetHashCode();

                hashCode = (hashCode * 397) ^ Round(Normal.X).GetHashCode();
                hashCode = (hashCode * 397) ^ Round(Normal.Y).GetHashCode();
                hashCode = (hashCode * 397) ^ Round(Normal.Z).GetHashCode();

                hashCode = (hashCode * 397) ^ Round(VerticalError).GetHashCode();
                hashCode = (hashCode * 397) ^ Round(RadialError).GetHashCode();
                hashCode = (hashCode * 397) ^ Round(TangentialError).GetHashCode();
                return hashCode;
            }
        }
        #endregion
    }
}
