/*
 * Base for wizard pages, loading the five button captions from translated resources and turning
 * every optional capability off by default: no previous, restart or exit, and no-op actions. Next
 * stays disabled until the subclass reports completion, and each subclass must say whether Next
 * shows and whether cancel is allowed.
 */
using System;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components.Wizard
{
    public abstract class WizardPage :  PropertyChangedBase, IWizardPage
    {
        protected WizardPage(ITranslationService translator)
        {
            Translator = translator;

            PreviousText = Translator.GetResource("WizardPage_PreviousText");
            NextText = Translator.GetResource("WizardPage_NextText");
            CancelText = Translator.GetResource("WizardPage_CancelText");
            ExitText = Translator.GetResource("WizardPage_ExitText");
            RestartText = Translator.GetResource("WizardPage_RestartText");
        }

        protected ITranslationService Translator { get; }

        public abstract bool ShowNextButton { get; }

        public abstract bool CanCancel { get; }

        public virtual void Start() { }

        public virtual bool CanGoPrevious => false;

        /// <summary>
        /// The default actions do nothing, so the wizard can call them on any page without checks.
        /// </summary>
        public virtual Action GoNext => () => { };

        public virtual Action Restart => () => { };

        private bool _canGoNext;

        public bool CanGoNext
        {
            get => _canGoNext;
            private set
            {
                _canGoNext = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Setting CanGoNext raises a change notification, so Next enables or disables as a
        /// subclass calls this or ResetCompletion.
        /// </summary>
        protected void NotifyCompletion()
        {
            CanGoNext = true;
        }

        protected void ResetCompletion()
        {
            CanGoNext = false;
        }

        public virtual Action GoPrevious => () => { };

        public Translation PreviousText { get; protected set; }

        public Translation NextText { get; protected set; }

        public Translation CancelText { get; protected set; }

        public Translation ExitText { get; protected set; }

        public Translation RestartText { get; protected set; }

        public virtual bool CanExit => false;

        public virtual bool CanRestart => false;
    }
}
