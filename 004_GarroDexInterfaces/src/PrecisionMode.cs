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
        Custom,

        // Names the presentation (006) uses, from a newer SDK edition; appended, so existing values stay.
        Standard = None,
        Disabled = None,
        QuickScan = None,
        HighPrecision = High,
        MegaScan = High,
        Windowed = Custom,
        Window = Custom
    }
}
