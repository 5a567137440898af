/*
 * Asks the user for a file name to save to; SetupRunnerViewModel passes it into its pages.
 */
namespace InTouch.Bootstrap.Services
{
    public interface IPromptsService
    {
        string PromptForSaveFile(FileNamePromptOptions options);
    }
}
