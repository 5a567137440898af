/*
 * Base class for wizard steps: it keeps the translator, builds the shared button captions at
 * construction, and turns each navigation flag into a bindable property. Subclasses flip the flags
 * through protected setters, override the lifecycle hooks the host calls when the page is shown,
 * hidden or closed, and use the Raise methods to ask the host to advance or close.
 */
using System;
using InTouch.FullUninstallerApp.Services;

namespace InTouch.FullUninstallerApp.Components
{
    public abstract class WizardPage : PropertyChangedBase, IWizardPage
    {
        public event EventHandler GoNext;
        public event EventHandler Close;

        public ITranslationService Translator { get; }

        public Translation GoPreviousText { get; protected set; }
        public Translation GoNextText { get; protected set; }
        public Translation ExitText { get; protected set; }
        public Translation RestartText { get; protected set; }
        public Translation LoadingText { get; protected set; }

        private bool _canGoNext;
        public bool CanGoNext
        {
            get => _canGoNext;
            // Every assignment notifies, even when the value is unchanged, and the parameterless
            // call passes a null property name, which WPF treats as a change to all properties of
            // the page.
            protected set
            {
                _canGoNext = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _canGoPrevious;
        public bool CanGoPrevious
        {
            get => _canGoPrevious;
            protected set
            {
                _canGoPrevious = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _canRestart;
        public bool CanRestart
        {
            get => _canRestart;
            protected set
            {
                _canRestart = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _canExit;
        public bool CanExit
        {
            get => _canExit;
            protected set
            {
                _canExit = value;
                NotifyOfPropertyChange();
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            protected set
            {
                _isLoading = value;
                NotifyOfPropertyChange();
            }
        }


        /// <summary>
        /// The translator must be non-null because the base constructor calls it; subclasses may
        /// replace these captions through the protected setters.
        /// </summary>
        protected WizardPage(ITranslationService translator)
        {
            Translator = translator;
            GoPreviousText = Translator.GetResource("WizardPage_PreviousText");
            GoNextText = Translator.GetResource("WizardPage_NextText");
            ExitText = Translator.GetResource("WizardPage_ExitText");
            RestartText = Translator.GetResource("WizardPage_RestartText");
            LoadingText = Translator.GetResource("WizardPage_LoadingText");
        }

        public virtual void OnActivate()
        {

        }

        public virtual void OnDeactivate()
        {

        }

        public virtual void OnClose()
        {

        }

        /// <summary>
        /// Raises with this page as sender; nothing happens when no host is subscribed, such as
        /// after the wizard has detached the page.
        /// </summary>
        protected void RaiseGoNextEvent(EventArgs e)
        {
            GoNext?.Invoke(this, e);
        }

        protected void RaiseCloseEvent(EventArgs e)
        {
            Close?.Invoke(this, e);
        }
    }
}
