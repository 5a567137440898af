/*
 * Holds the data for a SPAT report. It covers device, computer and user names, certification and
 * current times, a unit flag, probe compensation error and date, three per-axis spread values, a
 * point count and the points themselves.
 */
using System;
using System.Runtime.InteropServices;


namespace GarroDex.Interfaces
{
    public interface ISpatReport
    {
        string GarroDexSerialNumber { get; set; }
        string ComputerName { get; set; }
        string UserName { get; set; }
        DateTime CertificationDate { get; set; }
        DateTime CurrentTime { get; set; }
        bool UnitsInMillimeters { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        double ProbeCompensationError { get; set; }
        DateTime ProbeCompensationDate { get; set; }

        double MaxMinusMinOverTwoX { get; set; }
        double MaxMinusMinOverTwoY { get; set; }
        double MaxMinusMinOverTwoZ { get; set; }
        /// <summary>
        /// Stored separately from SpatPoints, so nothing here ties it to that array's length.
        /// </summary>
        int PointsTaken { get; set; }
        VelnonorPoint3D[] SpatPoints { get; set; }
    }

}
