/*
 * Contract for a wizard step: it tells the host which navigation buttons are enabled and what
 * their translated captions are, asks the host to advance or close through its two events, and
 * receives activate, deactivate and close callbacks.
 */
using InTouch.FullUninstallerApp.Services;
using System;

namespace InTouch.FullUninstallerApp.Components
{
    public interface IWizardPage
    {
        bool IsLoading { get; }
        bool CanGoNext { get; }
        bool CanGoPrevious { get; }
        bool CanRestart { get; }
        bool CanExit { get; }
        
        Translation GoPreviousText { get; }
        Translation GoNextText { get; }
        Translation ExitText { get; }
        Translation RestartText { get; }
        Translation LoadingText { get; }

        event EventHandler GoNext;
        
        event EventHandler Close;

        void OnActivate();
        
        void OnDeactivate();
        
        void OnClose();
    }
}
