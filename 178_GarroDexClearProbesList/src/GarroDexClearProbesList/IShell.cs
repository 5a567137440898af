namespace GarroDexClearProbesList
{
    /// <summary>
    /// The root view model the bootstrapper displays.
    /// </summary>
    public interface IShell
    {
    }
}
