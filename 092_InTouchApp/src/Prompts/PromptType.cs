namespace InTouch.App.Prompts;

/// <summary>
/// Predefined icon types for prompt (message box).
/// </summary>
public enum PromptType
{
    /// <summary>
    /// Information is 0, the icon an unset prompt type gets.
    /// </summary>
    Information,
    Error,
    Warning,
    Success,
    Question,
    /// <summary>
    /// No prompt is to be shown.
    /// </summary>
    None
}
