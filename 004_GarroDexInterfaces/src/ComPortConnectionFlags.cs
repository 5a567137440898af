namespace GarroDex.Interfaces
{
    /// <summary>
    /// State of a COM port connection check. NOT_VALID is 0, the default.
    /// </summary>
    public enum ComPortConnectionFlags
    {
        NOT_VALID
    }
}
