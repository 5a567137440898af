using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;

namespace GarroDex.Presentation.ViewModels.Prompts
{
    public class PromptViewModel : Screen
    {
        private GarroDex.Presentation.DataModels.Prompts.Prompt _promptModel;
        /// <summary>
        /// 4000 ms means a status prompt closes about 4 seconds after it becomes active.
        /// </summary>
        private int _autoPromptsDelay = 4000;

        public event EventHandler<PromptClosedEventArgs> Closed;

        #region Props

        /// <summary>
        /// The actual prompt data
        /// </summary>
        public Prompt PromptModel
        {
            get => _promptModel;
            set
            {
                // Compared by reference, so assigning the same instance raises no change
                // notification.
                if (value == _promptModel) return;
                _promptModel = value;

                NotifyOfPropertyChange(nameof(PromptModel));
            }
        }

        /// <summary>
        /// The amount of time before a status prompt closes itself (ms)
        /// </summary>

        public int AutoPromptsDelay
        {
            get => _autoPromptsDelay;
            set => _autoPromptsDelay = value;
        }

        #region Proxy Props

        /// <summary>
        /// proxy the message from the <see cref="Prompt" />
        /// </summary>
        public string Message => _promptModel.Message;

        /// <summary>
        /// Proxy the input type from the <see cref="Prompt" />
        /// </summary>
        public PromptInputType InputType => _promptModel.InputType;

        /// <summary>
        /// Proxy the category from the <see cref="Prompt" />
        /// </summary>
        public PromptCategory Category => _promptModel.Category;

        /// <summary>
        /// proxy the IsModal from the <see cref="Prompt" />
        /// </summary>
        public bool IsModal => _promptModel.IsModal;

        #endregion

        #endregion

        #region Event handling

        public void ButtonClickHandler(PromptResult promptResult)
        {
            OnClosed(promptResult);
        }

        #endregion

        #region Event Broadcasting

        protected override void OnActivate()
        {
            base.OnActivate();

            // Try the automatic closing if this is a status update only
            // Modal prompts are only closed by user input
            if (_promptModel.InputType != PromptInputType.None)
                return;

            PromptAutoClose();
        }

        /// <summary>
        /// Closes after the delay even if a button was clicked first, which raises Closed a second
        /// time; the owning queue completes its result only once.
        /// </summary>
        private async void PromptAutoClose()
        {
            // The delay starts at activation, so queued status prompts do not use up their time
            // while waiting.
            await Task.Delay(AutoPromptsDelay);
            OnClosed(PromptResult.None);
        }

        private void OnClosed(PromptResult promptResult)
        {
            // If event isn't null then go ahead and execute it
            Closed?.Invoke(this, new PromptClosedEventArgs(promptResult));
        }

        #endregion
    }
}
