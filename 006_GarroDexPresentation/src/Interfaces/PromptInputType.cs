namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Available options or buttons to show in the prompt message.
    /// </summary>
    public enum PromptInputType
    {
        /// <summary>
        /// Show Ok button.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// Show Ok and Cancel buttons.
        /// </summary>
        OkCancel,

        /// <summary>
        /// Show Yes, No and Cancel buttons.
        /// </summary>
        YesNoCancel = 3,

        /// <summary>
        /// Show Yes and No buttons.
        /// </summary>
        YesNo,

        /// <summary>
        /// Show a simple message with no buttons.
        /// </summary>
        None,
    }
}
