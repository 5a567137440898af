namespace GarroDex.Interfaces
{
    /// <summary>
    /// The family of a device: a measuring arm, or a wall-mounted (WallE) unit.
    /// </summary>
    public enum ArmType
    {
        Arm,
        WallE
    }
}
