namespace GarroDex.Presentation.Interfaces
{
    /// <summary>
    /// Prompt Category, to give a different look to each type by category.
    /// </summary>
    public enum PromptCategory
    {
        /// <summary>
        /// Generic Information message, for example: 'please attach the probe arm'
        /// </summary>
        Information = 0,

        /// <summary>
        /// Error message, for example: 'unable to load Arm's settings'
        /// </summary>
        Error,

        /// <summary>
        /// Validation message, for example: calibration results have excess errors 
        /// </summary>
        Warning,

        /// <summary>
        /// Success message, for example: the device was properly updated
        /// </summary>
        Success,
    }
}
