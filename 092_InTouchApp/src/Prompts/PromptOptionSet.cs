namespace InTouch.App.Prompts;

/// <summary>
/// Defines which combination of predefined buttons will be used in the message box.
/// </summary>
public enum PromptOptionSet
{
    /// <summary>
    /// The first member is 0, so reordering changes what an unset value shows.
    /// </summary>
    AbortRetryIgnore,
    Ok,
    OkCancel,
    RetryCancel,
    RetryClose,
    YesNo,
    YesNoCancel,

    //Builder
    ApplyContinueCancel,
    YesNoRetry
}
