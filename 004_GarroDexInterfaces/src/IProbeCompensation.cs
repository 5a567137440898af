/*
 * Holds one probe compensation record: six X-to-C values, TwoSigma and MaxError, the probe
 * temperature and date, the method used and the point count, and the seat it belongs to.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface IProbeCompensation
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double A { get; set; }
        double B { get; set; }
        double C { get; set; }
        double TwoSigma { get; set; }
        double MaxError { get; set; }
        double ProbeTemperature { get; set; }
        DateTime ProbeCompensationDate { get; set; }
        bool IsCompensated { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// Tracked independently of IsCompensated.
        /// </summary>
        bool IsActiveCompensation { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        ProbeCompensationMethod CompensationMethod { get; set; }
        int PointsTaken { get; set; }
        int Id { get;set; }
        ProbeSeat Seat { get; set; }
    }
}
