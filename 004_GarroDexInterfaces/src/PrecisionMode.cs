namespace GarroDex.Interfaces
{
    /// <summary>
    /// None is 0, the default. Custom may imply extra settings, which are not covered by this
    /// contract.
    /// </summary>
    public enum PrecisionMode
    {
        None,
        High,
        Custom
    }
}
