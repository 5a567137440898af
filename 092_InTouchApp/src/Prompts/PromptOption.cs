/*
 * Lists the answers a prompt can return; Abort, declared first, is the zero value.
 */
namespace InTouch.App.Prompts;

public enum PromptOption
{
    //Positive
    Abort,
    Cancel,
    Ignore,
    No,
    Ok,
    Close,
    Retry,
    Yes,

    //Builder
    Apply,
    Continue
}
