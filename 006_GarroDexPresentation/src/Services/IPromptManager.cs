using System.ComponentModel;
using System.Threading.Tasks;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.ViewModels.Prompts;

namespace GarroDex.Presentation.Services
{
    /// <summary>
    /// Provides access to the prompt manager.
    /// </summary>
    public interface IPromptManager : INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the Prompt is Open or not.
        /// </summary>
        public bool IsOpenPromptModal { get; }

        /// <summary>
        /// Gets or sets the error prompt title.
        /// </summary>
        public string ErrorPromptTitle { get; set; }

        /// <summary>
        /// Gets or sets the info prompt title.
        /// </summary>
        public string InfoPromptTitle { get; set; }

        /// <summary>
        /// Gets or sets the question prompt title.
        /// </summary>
        public string QuestionPromptTitle { get; set; }

        /// <summary>
        /// Gets or sets the success prompt title.
        /// </summary>
        public string SuccessPromptTitle { get; set; }

        /// <summary>
        /// Gets or sets the warning prompt title.
        /// </summary>
        public string WarningPromptTitle { get; set; }

        /// <summary>
        /// Gets the PromptViewModel of the Open Prompt.
        /// </summary>
        public PromptViewModel OpenPrompt { get; }

        /// <summary>
        /// Asynchronously shows a modal Prompt.
        /// </summary>
        public Task<PromptResult> ShowPromptAsync(Prompt newPrompt);

        /// <summary>
        /// Shows a non-modal Prompt.
        /// </summary>
        public void ShowPrompt(Prompt newPrompt);
    }
}
