namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Identify the state of a data model
    /// </summary>
    public enum DataModelState
    {
        /// <summary>
        /// Unchanged is the default value, so a fresh model counts as not yet added or modified.
        /// </summary>
        Unchanged,
        Added,
        Modified
    }
}
