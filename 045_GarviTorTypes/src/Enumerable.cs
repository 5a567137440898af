/*
 * Defines the value sets for the environment a scan runs in and the scanner model used, with a
 * display text on each scanner model given through DescriptionAttribute.
 */
using System.ComponentModel;

namespace GarviTor.Types
{
    public enum EnvironmentType
    {
        /// <summary>
        /// Unknown is pinned at -1, so the other members count up from zero: Standard is 0,
        /// Confined 1, and so on to Vehicle at 7, and a default EnvironmentType reads as Standard.
        /// </summary>
        Unknown = -1,
        Standard,
        Confined,
        Forest,
        Indoor,
        Open,
        Tunnel,
        UAV,
        Vehicle,
    }

    public enum ScannerType
    {
        /// <summary>
        /// Unknown takes the value 0, so a default ScannerType is Unknown.
        /// </summary>
        [Description("Unknown")] Unknown,
        [Description("Orbis")] Orbis,
        [Description("Horizon")] Horizon,
        [Description("Ouster")] Ouster,
        [Description("Revo")] Revo,
        [Description("Revo + Camera")] RevoCam,
        [Description("Revo RT")] RevoRT,
        [Description("Revo RT + Camera")] RevoRTCam,
        [Description("Revo SS")] Revo_SS,
        [Description("Revo MS")] Revo_MS,
        [Description("Revo SS + Camera")] Revo_SS_camera,
        /// <summary>
        /// Revo_RT has the same description as RevoRT, so description lists show "Revo RT" twice.
        /// </summary>
        [Description("Revo RT")] Revo_RT,
        [Description("Horizon XT")] HorizonXT,
        [Description("Horizon X3")] HorizonX3,
        [Description("ZEB Horizon")] Zeb_Horizon,
        [Description("Insta X3")] InstaX3,
        [Description("M1")] M1,
        [Description("Pico")] Pico,
        [Description("Viston")] Viston,
        [Description("Viz")] Viz,
        [Description("Rainbow")] Rainbow,
        [Description("Scout")] Scout,
        [Description("Scout ZRT")] ScoutZRT,
        [Description("ScanNet ZRT")] ScanNetZRT,
        [Description("Cpp")] Cpp,
        // Other names callers use for a scanner that is not known.
        Undefined = Unknown,
        None = Unknown,
        Unspecified = Unknown,
    }
}
