using System.ComponentModel;

namespace GarviTor.Types
{
    public enum EnvironmentType
    {
        Standard,
        Confined,
        Forest,
        Indoor,
        Open,
        Tunnel,
        UAV,
        Vehicle,
    }

    /// <summary>
    /// Description texts feed display lists and the camera filter; renaming one changes both, and
    /// reordering members changes list order.
    /// </summary>
    public enum ScannerType
    {
        [Description("Unknown")] Unknown,
        [Description("Orbis")] Orbis,
        [Description("Horizon")] Horizon,
        [Description("Ouster")] Ouster,
        [Description("Revo")] Revo,
        [Description("Revo + Camera")] RevoCam,
        [Description("Revo RT")] RevoRT,
        [Description("Revo RT + Camera")] RevoRTCam,
    }
}
