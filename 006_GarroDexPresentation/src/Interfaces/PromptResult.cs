namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// User selected option on the opened prompt messages.
    /// </summary>
    public enum PromptResult
    {
        /// <summary>
        /// Not set yet.
        /// </summary>
        None = 0,

        /// <summary>
        /// Ok option, or simple message with no buttons.
        /// </summary>
        OK ,

        /// <summary>
        /// Cancel option.
        /// </summary>
        Cancel,

        /// <summary>
        /// Yes option.
        /// </summary>
        Yes = 6,

        /// <summary>
        /// No option.
        /// </summary>
        No = 7,
    }
}
