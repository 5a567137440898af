/*
 * Carries a snapshot of a probe change for one GarroDex device. It holds names and serial numbers,
 * raw integer status codes and flags, six X-to-C values, timing, diameter, fit errors,
 * temperature, expansion coefficient, compensation date and probe model. Every member is settable,
 * so a producer can fill it field by field.
 */
using System;
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface IProbeChangedUpdate
    {
        string GarroDexSerialNumber { get; set; }
        string ProbeName { get; set; }
        string ProbeSerialNumber { get; set; }
        bool IProbesEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        int ProbeStatus { get; set; }
        int ProbeStatusFlags { get; set; }
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double A { get; set; }
        double B { get; set; }
        double C { get; set; }
        double MinimumAssertTime { get; set; }
        double Diameter { get; set; }
        double TwoSigma { get; set; }
        double MaxError { get; set; }
        double Temperature { get; set; }
        double ExpansionCoefficient { get; set; }
        int Debounce { get; set; }
        
        DateTime CompensationDate { get; set; }
        VelnonorProbeModel ProbeModel { get; set; }
    }
}
