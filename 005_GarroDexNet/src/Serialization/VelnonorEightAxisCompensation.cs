using System;

namespace GarroDex.Net.Serialization
{
    /// <summary>
    /// Eight-axis (turner) log entry in the form the log is stored in: plain fields, so that a
    /// copy can be filled field by field.
    /// </summary>
    public struct VelnonorEightAxisCompensation
    {
        public VelnonorPoint3D Centroid;
        public VelnonorVector3D Normal;
        public double RadialError;
        public double VerticalError;
        public double TangentialError;
        public DateTime CompensationDate;
        public int Id;

        public VelnonorEightAxisCompensation(VelnonorPoint3D centroid, VelnonorVector3D normal, double radialError,
            double verticalError, double tangentialError, DateTime compensationDate, int id)
        {
            Centroid = centroid;
            Normal = normal;
            RadialError = radialError;
            VerticalError = verticalError;
            TangentialError = tangentialError;
            CompensationDate = compensationDate;
            Id = id;
        }
    }

    public struct VelnonorPoint3D
    {
        public double X;
        public double Y;
        public double Z;
    }

    public struct VelnonorVector3D
    {
        public double I;
        public double J;
        public double K;
    }
}
