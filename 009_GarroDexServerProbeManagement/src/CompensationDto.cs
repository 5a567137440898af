using System;

namespace GarroDex.Server.ProbeManagement
{
    /// <summary>
    /// One probe compensation for transfer; compensations of a probe are matched by Date.
    /// </summary>
    public class CompensationDto
    {
        public long Id { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public DateTime Date { get; set; }
        public bool IsActive { get; set; }
        public double MaxError { get; set; }
        public double TwoSigma { get; set; }
        public double Temperature { get; set; }
        public bool Passed { get; set; }
    }
}
