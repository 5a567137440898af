/*
 * Exposes one probe entry. It covers identity, physical settings such as diameter and expansion
 * coefficient, switch and timing settings, read-only flags for list and connection state, and the
 * compensation currently assigned.
 */
using System.Runtime.InteropServices;


namespace GarroDex.Interfaces
{
    public interface IProbe
    {
        int GetID { get; }

        string ProbeName { get; set; }
        string ProbeSerialNumber { get; }
        double Diameter { get; set; }
        double ExpansionCoefficient { get; set; }
        VelnonorProbeModel ProbeModel { get; set; }

        /// <summary>
        /// Boolean accessors here and below are marshaled as one byte, so unmanaged code sees a
        /// single-byte value rather than the default wider boolean.
        /// </summary>
        bool AuxiliarySwitch { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        double MinimumAssertTime { get; set; }
        int DebounceTime { get; set; }

        bool IsReadOnly { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsActive { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsFavorite { [return: MarshalAs(UnmanagedType.U1)] get; }
        string CustomImageId { get; }

        bool IsConnected { [return: MarshalAs(UnmanagedType.U1)] get; }
        bool IsIProbeAsHardProbe { [return: MarshalAs(UnmanagedType.U1)] get; }
        IProbeCompensation ActiveCompensation { get; set; }

        bool IsCustomizableIProbe { [return: MarshalAs(UnmanagedType.U1)] get; }

       bool IsSMR { [return: MarshalAs(UnmanagedType.U1)] get; }
        ProbeSeat Seat { get; }
    }
}
