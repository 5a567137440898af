using System;
using System.Threading;

namespace InTouch.App.Prompts;

/// <summary>
/// Shows prompts and returns the option the user chose. The overloads differ only in whether a
/// token can cancel the prompt or a timeout closes it on its own.
/// </summary>
public interface IPromptService
{
    /// <summary>
    /// Writes exception to log and sends prompt to connect GTAC.
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    PromptOption Prompt(Exception e);

    /// <summary>
    /// Displays prompt.
    /// </summary>
    /// <param name="prompt"></param>
    /// <returns></returns>
    PromptOption Prompt(Prompt prompt);

    /// <summary>
    /// Displays prompt.
    /// </summary>
    /// <param name="prompt"></param>
    /// <param name="cancellationToken">Use it to cancel prompt.</param>
    /// <returns></returns>
    PromptOption Prompt(Prompt prompt, CancellationToken cancellationToken);

    /// <summary>
    /// Displays prompt with an autoclose timeout.
    /// </summary>
    /// <param name="prompt"></param>
    /// <param name="autoCloseTimeSpan">Autoclose prompt after this time.</param>
    /// <param name="cancellationToken">Use it to cancel prompt.</param>
    /// <returns></returns>
    PromptOption Prompt(Prompt prompt, TimeSpan autoCloseTimeSpan, CancellationToken cancellationToken);
}
