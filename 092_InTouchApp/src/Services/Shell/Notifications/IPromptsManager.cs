/*
 * Declares how the shell raises prompts: from a full Prompt, through a save-file dialog that
 * returns a path string, or through shorthand Information, Warning and Error calls. The shorthand
 * calls take just a message and default to onlyWhenOpened true, an Ok answer and the Ok option
 * set.
 */
using InTouch.App.Prompts;
using InTouch.App.ViewModels;

namespace InTouch.App.Services.Shell.Notifications;

public interface IPromptsManager
{
    PromptOption PromptWhenWindowOpened(Prompt prompt);

    PromptOption PromptAndOpen(Prompt prompt);

    string PromptForSaveFile(FileNamePromptOptions options);

    PromptOption Information(string message, bool onlyWhenOpened = true,
        PromptOption defaultOption = PromptOption.Ok,
        PromptOptionSet defaultOptionSet = PromptOptionSet.Ok);
    
    PromptOption Warning(string message, bool onlyWhenOpened = true,
        PromptOption defaultOption = PromptOption.Ok,
        PromptOptionSet defaultOptionSet = PromptOptionSet.Ok);

    PromptOption Error(string message, bool onlyWhenOpened = true, PromptOption defaultOption = PromptOption.Ok,
        PromptOptionSet defaultOptionSet = PromptOptionSet.Ok);
}
