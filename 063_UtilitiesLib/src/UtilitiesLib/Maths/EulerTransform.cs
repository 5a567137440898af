using MathsLib;
using System;
using System.Linq;
using UtilitiesLib.Extensions;
using UtilitiesLib.Localisation;

namespace UtilitiesLib.Maths
{
    /// <summary>
    /// A convenience (and descriptive) class for representing euler angles and translations. All
    /// angles are to be measured in degrees.
    /// This should be used for Display purposes, and not for internal calculations.
    /// A holder for representing euler transforms, and a convenience method for returning
    /// the transformation matrix.
    /// </summary>
    public class EulerTransform
    {
        private const int s_DefaultXYZDecimalPlaces = 3;
        private const int s_DefaultRollPitchHeadingDecimalPlaces = 4;

        /// <summary>
        /// The number of decimal places to round the X, Y and Z translations when shown.
        /// </summary>
        public int XYZDecimalPlaces { get; set; } = s_DefaultXYZDecimalPlaces;
        public int RPHDecimalPlaces { get; set; } = s_DefaultRollPitchHeadingDecimalPlaces;

        private double m_X;
        private double m_Y;
        private double m_Z;
        private double m_Roll;
        private double m_Pitch;
        private double m_Heading;

        /// <summary>
        /// Getters round for display; the stored values keep full precision.
        /// </summary>
        public double X => Math.Round(m_X, XYZDecimalPlaces);
        public double Y => Math.Round(m_Y, XYZDecimalPlaces);
        public double Z => Math.Round(m_Z, XYZDecimalPlaces);
        public double Roll => Math.Round(m_Roll, RPHDecimalPlaces);
        public double Pitch => Math.Round(m_Pitch, RPHDecimalPlaces);
        public double Heading => Math.Round(m_Heading, RPHDecimalPlaces);

        public EulerTransform(double x, double y, double z, double roll, double pitch, double heading)
        {
            m_X = x;
            m_Y = y;
            m_Z = z;
            m_Roll = roll;
            m_Pitch = pitch;
            m_Heading = heading;
        }

        /// <summary>
        /// Throws rather than returning a partial transform when angles cannot be extracted.
        /// </summary>
        public EulerTransform(RealMatrix transformationMatrix)
        {
            if (!transformationMatrix.TransformationMatrixToEulerAngles(out Angle roll,
                out Angle pitch, out Angle heading, out Vector3d position))
            {
                throw new ArithmeticException(ErrorStrings.COULD_NOT_CALCULATE_EULER_ANGLES_FROM_TRANSFORMATION_MATRIX);
            }

            // Angles are stored in degrees, matching the rest of the class.
            m_Roll = roll.InDegrees;
            m_Pitch = pitch.InDegrees;
            m_Heading = heading.InDegrees;
            m_X = position.X;
            m_Y = position.Y;
            m_Z = position.Z;
        }

        /// <summary>
        /// Creates the transformation matrix from the current properties.
        /// </summary>
        /// <returns></returns>
        public RealMatrix ToTansformationMatrix()
        {
            // Uses the rounded getters, so the rebuilt matrix can differ slightly from the one
            // this was built from. Translation is applied after a ZYX rotation: heading, then
            // pitch, then roll.
            return TransformationMatrices4dFactory.CreateTranslationMatix(new Vector3d(X, Y, Z)) *
                TransformationMatrices4dFactory.CreateZYXRotation(Angle.CreateFromDegrees(Heading), Angle.CreateFromDegrees(Pitch), Angle.CreateFromDegrees(Roll));
        }
    }
}
