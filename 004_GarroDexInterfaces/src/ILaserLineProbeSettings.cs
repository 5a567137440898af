/*
 * Describes one named laser line probe setting as a mutable record of scan parameters, filter
 * states, thresholds and flags. ILaserLineProbe's settings methods accept and return records of
 * this type.
 */
using System.Runtime.InteropServices;

namespace GarroDex.Interfaces
{
    public interface ILaserLineProbeSettings
    {
        string SettingName { get; set; }
        int Exposure { get; set; }
        int LowThreshold { get; set; }
        int WidthThreshold { get; set; }
        int HighThreshold { get; set; }
        VelnonorScanAlgorithm Algorithm { get; set; }
        VelnonorScanRate ScanRate { get; set; }
        VelnonorScanDensity ScanDensity { get; set; }
        int LaserIntensity { get; set; }
        bool ReflectionFilterOn { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        int ReflectionFilter { get; set; }
        bool MovementFilterOn { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        double MovementFilter { get; set; }
        /// <summary>
        /// Every bool property here marshals as one byte in both directions: the return target
        /// covers the getter and the param target covers the setter.
        /// </summary>
        bool IsCurrentSetting { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        int AngularThreshold { get; set; }
        bool HighDensityOn { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        int MaxScanRate { get; set; }
        bool DarkAndShinyMode { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        int Id { get; set; }
    }
}
