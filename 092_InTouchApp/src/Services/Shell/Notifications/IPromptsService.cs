/*
 * Contract for asking the user things. It takes structured Prompt objects, a save-file name
 * request, and message-level shortcuts for information, warning and error, each returning the
 * chosen PromptOption.
 */
using InTouch.App.Prompts;

namespace InTouch.App.Services.Shell.Notifications
{
    public interface IPromptsService
    {
        PromptOption PromptWhenWindowOpened(Prompt prompt);

        PromptOption PromptAndOpen(Prompt prompt);

        string PromptForSaveFile(ViewModels.FileNamePromptOptions options);

        /// <summary>
        /// Defaults are onlyWhenOpened true and Ok for both option and option set, so a bare call
        /// needs only the message.
        /// </summary>
        PromptOption Information(string message, bool onlyWhenOpened = true,
            PromptOption defaultOption = PromptOption.Ok, PromptOptionSet defaultOptionSet = PromptOptionSet.Ok);

        PromptOption Warning(string message, bool onlyWhenOpened = true,
            PromptOption defaultOption = PromptOption.Ok, PromptOptionSet defaultOptionSet = PromptOptionSet.Ok);

        PromptOption Error(string message, bool onlyWhenOpened = true,
            PromptOption defaultOption = PromptOption.Ok, PromptOptionSet defaultOptionSet = PromptOptionSet.Ok);
    }
}
