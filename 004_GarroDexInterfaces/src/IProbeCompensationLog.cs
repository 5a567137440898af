/*
 * Works with a probe's compensation history, keyed by GarroDex serial number and probes-list id.
 * It can fetch every stored record, mark one as active, delete one, or compare two.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface IProbeCompensationLog
    {
        // Get the compensation history for an iProbes. Array of IProbeCompensation.
        IProbeCompensation[] GetProbeCompensationLog(string garroDexSerialNumber, int probesListId);

        [return: MarshalAs(UnmanagedType.U1)]
        bool SetActiveCompensation(string garroDexSerialNumber, IProbeCompensation probeCompensation, int probesListId);

        [return: MarshalAs(UnmanagedType.U1)]
        bool DeleteProbeCompensation(string garroDexSerialNumber, IProbeCompensation probeCompensation, int probesListId);

        /// <summary>
        /// Returns differences between two compensation records as a double array; this signature
        /// leaves the array's length and order open.
        /// </summary>
        double[] CalculateUIProbeCompensationDeltas(IProbeCompensation probeCompensation1,
                                                    IProbeCompensation probeCompensation2);
    }
}
