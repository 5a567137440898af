using Caliburn.Micro;
using GarroDex.Presentation.DataModels.Prompts;
using GarroDex.Presentation.Interfaces;
using GarroDex.Presentation.Properties;
using GarroDex.Presentation.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GarroDex.Presentation.ViewModels.Prompts
{
    /// <summary>
    /// View Model for prompts modal window
    /// </summary>
    public class PromptsViewModel : Conductor<PromptViewModel>.Collection.OneActive, IPromptManager, IDisposable
    {
        /// <summary>
        /// Cancelled on dispose so that callers waiting on the queue lock stop waiting instead of
        /// hanging on a disposed view model.
        /// </summary>
        private readonly CancellationTokenSource _cancellationToken;
        /// <summary>
        /// Initial count of 1 makes this a mutex around ActiveItem and the queue, so only one
        /// caller at a time activates, enqueues or advances prompts.
        /// </summary>
        private readonly SemaphoreSlim _promptsQueuelockAsync = new SemaphoreSlim(1);
        private string _errorPromptTitle;
        private string _infoPromptTitle;
        private readonly Queue<PromptViewModel> _promptsQueue = new Queue<PromptViewModel>();
        private string _questionPromptTitle;
        private string _successPromptTitle;
        private string _warningPromptTitle;

        /// <summary>
        /// Create the token that is cancelled when this view model gets disposed
        /// </summary>
        public PromptsViewModel()
        {
            _cancellationToken = new CancellationTokenSource();
        }

        /// <summary>
        /// Is there any open prompts modal
        /// </summary>
        public bool IsOpenPromptModal => ActiveItem != null && ActiveItem.IsModal;

        /// <summary>
        /// Get current open prompt
        /// </summary>
        public PromptViewModel OpenPrompt => ActiveItem;

        /// <summary>
        /// Title shown for error prompts
        /// </summary>
        public string ErrorPromptTitle
        {
            get
            {
                // The resource text is used only while no non-empty title has been set, so setting
                // null or empty falls back to it.
                if (string.IsNullOrEmpty(_errorPromptTitle)) _errorPromptTitle = Resources.ErrorPromptTitle;

                return _errorPromptTitle;
            }
            set => _errorPromptTitle = value;
        }

        /// <summary>
        /// Title shown for info prompts
        /// </summary>
        public string InfoPromptTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_infoPromptTitle)) _infoPromptTitle = Resources.InfoPromptTitle;

                return _infoPromptTitle;
            }
            set => _infoPromptTitle = value;
        }

        /// <summary>
        /// Title shown for question prompts
        /// </summary>
        public string QuestionPromptTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_questionPromptTitle)) _questionPromptTitle = Resources.QuestionPromptTitle;

                return _questionPromptTitle;
            }
            set => _questionPromptTitle = value;
        }

        /// <summary>
        /// Title shown for success prompts
        /// </summary>
        public string SuccessPromptTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_successPromptTitle)) _successPromptTitle = Resources.SuccessPromptTitle;

                return _successPromptTitle;
            }
            set => _successPromptTitle = value;
        }

        /// <summary>
        /// Title shown for warning prompts
        /// </summary>
        public string WarningPromptTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_warningPromptTitle)) _warningPromptTitle = Resources.WarningPromptTitle;

                return _warningPromptTitle;
            }
            set => _warningPromptTitle = value;
        }

        /// <summary>
        /// Show a prompt to the user
        /// </summary>
        /// <param name="newPrompt"></param>
        public async void ShowPrompt(Prompt newPrompt)
        {
            await ShowPromptAsync(newPrompt);
        }

        /// <summary>
        /// Show a prompt to the user, blocking the async thread.
        /// </summary>
        /// <param name="newPrompt"></param>
        public async Task<PromptResult> ShowPromptAsync(Prompt newPrompt)
        {
            if (Disposed) return PromptResult.None;

            //Make sure we aren't adding duplicate prompts to the list
            //This happens when the disconnect event sets a prompt
            if (ActiveItem != null && ActiveItem.PromptModel.Equals(newPrompt))
                return PromptResult.None;

            //Create a new PromptViewModel
            //Need this to wait for the result
            //Tasks don't have the ability to return a value beyond a bool of completed or not
            //So using the value of a TaskCompletionSource<T> to work
            var promptViewModelTcs = new TaskCompletionSource<PromptResult>();

            var newPromptViewModel = new PromptViewModel { PromptModel = newPrompt };

            //Need to catch when the prompt gets closed so we trigger the value output
            //by updating the source set above
            newPromptViewModel.Closed += (sender, closedResult) => promptViewModelTcs.SetResult(closedResult.Result);


            // Unlike the second wait below, a cancellation here is not caught, so a dispose during
            // this wait faults the returned task.
            await _promptsQueuelockAsync.WaitAsync(_cancellationToken.Token);


            //Show the prompt if it's the first prompt in the queue otherwise add to queue
            if(ActiveItem == null)
            {
                // Only the first prompt becomes active; later ones wait in the queue until the
                // active prompt's caller advances it.
                ActivateItem(newPromptViewModel);
                NotifyOfPropertyChange(() => IsOpenPromptModal);
                NotifyOfPropertyChange(() => OpenPrompt);
            }
                
            else
                _promptsQueue.Enqueue(newPromptViewModel);

            // Released before waiting for the answer, otherwise no other prompt could be queued
            // and no earlier caller could advance while this one is open.
            _promptsQueuelockAsync.Release();

            //Make sure user has sent a result before continuing
            await promptViewModelTcs.Task;

            //Remove the latest prompt
            //Put the next prompt into the active queue
            try
            {
                // Cancellation means the view model was disposed, so the caller gets None and the
                // queue is left as it is.
                await _promptsQueuelockAsync.WaitAsync(_cancellationToken.Token);
            }
            catch (Exception)
            {
                return PromptResult.None;
            }

            // The prompt that just closed is assumed to be the active one, since only the active
            // prompt is activated and only then can it be answered or auto-close.
            DeactivateItem(ActiveItem, true);
            // Prompts are shown in the order they were queued; with an empty queue ActiveItem
            // becomes null and the next ShowPromptAsync call activates directly.
            if (_promptsQueue.Count > 0)
                ActivateItem(_promptsQueue.Dequeue());

            NotifyOfPropertyChange(() => IsOpenPromptModal);
            NotifyOfPropertyChange(() => OpenPrompt);

            _promptsQueuelockAsync.Release();

            // The task has already completed above, so Result does not block here.
            return promptViewModelTcs.Task.Result;
        }

        #region Dispose

        public bool Disposed { get; private set; }

        /// <summary>
        /// The lock is disposed after cancelling so that pending waits end with cancellation rather
        /// than waiting on a disposed semaphore.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellationToken.Cancel();

                _promptsQueuelockAsync.Dispose();
            }
        }

        /// <summary>
        ///     if not already Disposed, dispose of <see cref="IDisposable" /> resources
        /// </summary>
        public void Dispose()
        {
            // Guards against a second Cancel and a second semaphore dispose.
            if (Disposed) return;

            Disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
