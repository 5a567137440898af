/*
 * Contract for one wizard page: a Start hook run when it becomes current, actions the wizard calls
 * for next, previous and restart, flags gating those buttons plus cancel and exit, and the
 * buttons' captions.
 */
using System;
using InTouch.Bootstrap.Services.Translations;

namespace InTouch.Bootstrap.Components.Wizard
{
    public interface IWizardPage
    {
        void Start();

        bool CanGoPrevious { get; }
        Action GoNext { get; }
        Action Restart { get; }
        bool CanGoNext { get; }
        bool CanRestart { get; }
        Action GoPrevious { get; }
        Translation PreviousText { get; }
        Translation NextText { get; }
        Translation CancelText { get; }
        Translation ExitText { get; }
        Translation RestartText { get; }
        bool ShowNextButton { get; }
        bool CanCancel { get; }
        bool CanExit { get; }
    }
}
